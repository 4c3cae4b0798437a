/*
 * Contract for UDP dispatch strategies that take a shared UdpClient and a protocol factory and
 * start receiving.
 */
using DALRETEC.Atomic.Servers.ProtocolsFactories;
using System.Net.Sockets;
using System.Threading.Tasks;
using Contracts;

namespace DALRETEC.Atomic.Servers.Dispatchers
{
    interface IUdpDispatcher
    {
        Task startDispatching(UdpClient udpClient, IProtocolFactory protoFactory, int port);

    }
}
