/*
 * Base for an HDLC control field holding b0 and the pf flag, with each subclass producing the
 * encoded byte.
 */
namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.Classes
{
    public abstract class ControlField
    {

        public bool b0 { get; set; }
        public bool pf { get; set; }


        public abstract byte toByte();
    }
}
