/*
 * A logical device name whose manufacturer code is forced to HXE and which offers no system title,
 * so its toSystemTitle returns null and callers must handle that.
 */
namespace DALRETEC.Atomic.Common.Specifications.Base.Meter.LogicalDeviceNameChildren
{
    /// <summary>
    /// only support logical device name
    /// </summary>
    public class OldHxeDeviceName : COSEMLogicalDeviceName
    {
        public OldHxeDeviceName()
        {
            ManufacturerCode = "HXE";
        }
        public OldHxeDeviceName(string LogicalName) : base(LogicalName)
        {
            DeviceName = LogicalName;
            ManufacturerCode = "HXE";
        }
        public override SystemTitle toSystemTitle()
        {
            return null;
        }
    }
}
