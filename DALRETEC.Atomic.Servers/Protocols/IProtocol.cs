using System.Threading.Tasks;

namespace DALRETEC.Atomic.Servers.Protocols
{
    /// <summary>
    /// Base for per-connection handlers: handleclient runs one connection, and server holds the
    /// server that results are synced through.
    /// </summary>
    public abstract class IProtocol
    {
        public abstract Task handleclient();
        public Servers.IServer server { get; set; }
    }
}
