/*
 * The success entry of a time update reply. GetReadingQuality reads only the successCode of the
 * first entry, and compares it as text.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using Newtonsoft.Json;

namespace Mqtt.Models.Components
{

    public class SuccessRegisterValue : BaseData
    {
        public string successCode
        { get; set; }
        public string successMessage
        { get; set; }
        public string successSource
        { get; set; }

        public override TLV toTlv()
        {
            throw new System.NotImplementedException();
        }
    }
}
