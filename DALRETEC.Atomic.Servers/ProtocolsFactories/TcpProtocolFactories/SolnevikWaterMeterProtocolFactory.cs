/*
 * Socket-based factory for a water meter protocol. Unlike the other TCP factories, it builds the
 * meter with a dedicated MeterFactory method that takes only the socket and no meter-type string.
 */
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Servers.ProtocolsFactories;
using Hes.Models;
using DALRETEC.Atomic.Servers.Protocols;

namespace DALRETEC.Atomic.Servers.ProtocolsFactories.TcpProtocolFactories
{
    public class SolnevikWaterMeterProtocolFactory : ITcpProtocolFactory
    {
        public SolnevikWaterMeterProtocolFactory(DALRETEC.Atomic.Servers.Servers.IServer server)
        {
            this.server = server;
        }

        public override IProtocol CreateProtocol(BaseMeter meterParent)
        {
            return new SolnevikWaterMeterProtocol(server, meterParent);
        }

        public override BaseMeter CreateMeter()
        {

            Core.HeadEndModels.Meter.MeterFactory m = new Core.HeadEndModels.Meter.MeterFactory();
            // The dispatcher must set the socket property before this runs.
            return m.createSolnevikMeter(socket);
        }
    }
}
