/*
 * Abstract base that each transport derives from. Subclasses must supply the type tag and sync and
 * async send and read, with or without a length; error text, connection teardown, data
 * availability and meter address have defaults.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Hes.Models.TransportLayers
{
    public abstract class IConnectionManager
    {
        public enum ConnectionTypes { TcpClient, TcpListener, UdpClient, UdpListener, RFConnection,Hdlc,DummyConnection };

        public string ListenerBeltemex = null;

        protected StringBuilder errorSb;

        public abstract ConnectionTypes getConnectionType();

        public abstract void SendBytes(List<byte> bytes);

        public abstract Task SendBytesAsync(List<byte> bytes);

        public abstract MemoryStream ReadBytes(int len);

        public abstract Task<MemoryStream> ReadBytesAsync(int len);

        public abstract MemoryStream ReadBytes();

        public abstract Task<MemoryStream> ReadBytesAsync();

        /// <summary>
        /// Returns an empty string until a subclass creates errorSb.
        /// </summary>
        public virtual string errorReceivedBytesString()
        {
            return errorSb==null?string.Empty:errorSb.ToString();
        }

        /// <summary>
        /// The defaults report success and data present, so a transport that does not override them
        /// never signals a failed teardown or an empty line.
        /// </summary>
        public virtual bool killTheConnections()
        {
            return true;
        }

        public virtual bool isDataAvailabale()
        {
            return true;
        }

        public virtual string meterAddress()
        {
            return "";
        }
    }
}
