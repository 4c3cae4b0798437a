/*
 * IsConnected treats a socket that polls readable yet has 0 bytes available as closed by the peer,
 * and it treats any exception as disconnected.
 */
using System;
using System.Net.Sockets;

namespace DALRETEC.Atomic.Servers.TCP
{
    static class SocketExtensions
    {
        public static bool IsConnected(this Socket socket)
        {
            try
            {
                return !(socket.Poll(1, SelectMode.SelectRead) && socket.Available == 0);
            }
            catch (Exception) { return false; }
        }
    }
}
