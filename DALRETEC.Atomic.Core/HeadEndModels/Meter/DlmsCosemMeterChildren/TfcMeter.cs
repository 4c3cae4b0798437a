/*
 * Meter type that RfMeter selects for names starting "TFC". It keeps every base behaviour and
 * constructor but allows ten readings per request and enables set-list and action-list services.
 */
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms.HlsChildren;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren
{
    public class TfcMeter : DlmsCosemMeter
    {
        public TfcMeter(System.Net.Sockets.Socket metersocket, Contracts.ApplicationProtocol prtcl = Contracts.ApplicationProtocol.Wrapper) : base(metersocket,prtcl) { }
        public TfcMeter(string logicalDevName, System.Net.IPAddress meterIp, int port, Contracts.ApplicationProtocol prtcl = Contracts.ApplicationProtocol.Wrapper) : base(logicalDevName, meterIp, port, prtcl) { }
        public TfcMeter() : base() { }
        /// <summary>
        /// When wrapped by RfMeter this limit still applies because it is forwarded. The list flags
        /// below are overridden to false there.
        /// </summary>
        public override int MAX_NUMBER_OF_READINGS_IN_PER_REQUEST => 10;
        public override bool isSetListEnabled()
        {
            return true;
        }
        public override bool isActionListEnabled()
        {
            return true;
        }
    }
}
