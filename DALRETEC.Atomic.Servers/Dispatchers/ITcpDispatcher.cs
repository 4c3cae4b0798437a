/*
 * Contract for TCP accept strategies that take a listener and a protocol factory and start serving
 * incoming connections.
 */
using DALRETEC.Atomic.Servers.ProtocolsFactories;
using System.Net.Sockets;
using System.Threading.Tasks;
using Contracts;

namespace DALRETEC.Atomic.Servers.Dispatchers
{
    public interface ITcpDispatcher
    {
        Task startDispatching(TcpListener listener, ITcpProtocolFactory protoFactory, int port, ApplicationProtocol prtcl = ApplicationProtocol.NotDetermined);

    }
}
