/*
 * Carries meter traffic over an already accepted TCP socket. The constructor wraps the socket in a
 * NetworkStream, records the meter's remote address and port and the local head-end address, and
 * sets the read timeout. Sends write the whole byte list, and reads come in a fixed-length form
 * and a read-what-is-available form, each synchronous and async. A failed read leaves a hex dump
 * of the bytes already received in errorSb and turns a socket timeout into an exception with
 * message "Time Out". After killTcpListener, the stream is gone and reads, writes and
 * isDataAvailabale can no longer use it.
 */
using Contracts;
using DALRETEC.Atomic.RF;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Hes.Models.TransportLayers
{
    public class TcpListenerConnectionManager : IConnectionManager
    {
        /// <summary>
        /// The endpoint text fields start empty and get their values from the constructor's
        /// endpoint lookup.
        /// </summary>
        private string _MeterIpTCPListener = string.Empty;
        private string _MeterportTCPListener = string.Empty;
        private string _headEndIpTcpListener = string.Empty;




        /// <summary>
        /// The accepted socket and the stream over it; both become null once killTcpListener runs.
        /// </summary>
        public Socket listenerSocket { get; set; }
        public NetworkStream listenerStream { get; set; }

        public override ConnectionTypes getConnectionType()
        {
            return ConnectionTypes.TcpListener;
        }


        /// <summary>
        /// Passes straight through to the stream's ReadTimeout, in milliseconds, so the stream must
        /// exist before this is read or set. It applies to the synchronous Read calls in
        /// ReadStream.
        /// </summary>
        public int tcpListenerReadTimeOut {
            get {
                return listenerStream.ReadTimeout;
            }
            set {
                listenerStream.ReadTimeout = value;
            }
        }

        /// <summary>
        /// Meter's remote IP address as text, taken from RemoteEndPoint; meterAddress returns this
        /// value.
        /// </summary>
        public string MeterIpTCPListener {
            get {
                return _MeterIpTCPListener;
            }
            set {
                _MeterIpTCPListener = value;
            }
        }

        /// <summary>
        /// Meter's remote port as decimal text, for example "4059" for port 4059.
        /// </summary>
        public string MeterportTCPListener {
            get {
                return _MeterportTCPListener;
            }
            set {
                _MeterportTCPListener = value;
            }
        }

        /// <summary>
        /// Local address the connection was accepted on, which is the head-end side of the link.
        /// </summary>
        public string headEndIpTcpListener {
            get {
                return _headEndIpTcpListener;
            }
            set {
                _headEndIpTcpListener = value;
            }
        }

        /// <summary>
        /// Expects a connected IP socket, because both endpoints are cast to IPEndPoint.
        /// </summary>
        public TcpListenerConnectionManager(Socket meterSocket, int readTimeOut)
        {
            try
            {
                this.listenerSocket = meterSocket;
                listenerStream = new NetworkStream(meterSocket);
                this._MeterIpTCPListener = ((IPEndPoint)this.listenerSocket.RemoteEndPoint).Address.ToString();
                this._MeterportTCPListener = ((IPEndPoint)this.listenerSocket.RemoteEndPoint).Port.ToString();
                this._headEndIpTcpListener = ((IPEndPoint)this.listenerSocket.LocalEndPoint).Address.ToString();
                // The head-end address is also copied into ListenerBeltemex on the base class, which is
                // why it is assigned after the endpoint fields.
                this.ListenerBeltemex = _headEndIpTcpListener;
                // Applied last because the setter writes to listenerStream, which exists only
                // after it is created above.
                this.tcpListenerReadTimeOut = readTimeOut;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Any send failure is rethrown as a plain Exception whose message is the disconnect text
        /// followed directly by the original message, with no separator.
        /// </summary>
        public override void SendBytes(List<byte> bytes)
        {
            try
            {
                this.sendStream(bytes, this.listenerStream);
            }
            catch (Exception ex)
            {
                throw new Exception("Meter has been Disconnected While Sending Bytes" + ex.Message);
            }
        }
        private void sendStream(List<byte> sendBytes, NetworkStream stream)
        {
            try
            {
                // Copies the list to an array and writes all Count bytes in one call.
                stream.Write(sendBytes.ToArray(), 0, sendBytes.Count);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns exactly len bytes or throws; ReadStream decides how partial data and timeouts
        /// are reported.
        /// </summary>
        public override MemoryStream ReadBytes(int len)
        {
            try
            {
                return this.ReadStream(this.listenerStream, len);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Loops until len bytes have arrived, because one Read may return fewer than requested.
        /// Example with len 10: a first Read of 4 leaves offset 4 and remaining 6, and a second
        /// Read of 6 ends the loop. With len 0 the loop is skipped and an empty stream is returned.
        /// </summary>
        private MemoryStream ReadStream(NetworkStream stream, int len)
        {
            Byte[] rcvBytes = new Byte[len];
            var clientStream = new MemoryStream();
            try
            {
                int offset = 0;
                int remaining = rcvBytes.Length;
                while (remaining > 0)
                {
                    var bytesRead = stream.Read(rcvBytes, offset, remaining);

                    // A Read of 0 means the peer closed the connection; without this check the
                    // loop would spin forever with remaining unchanged.
                    if (bytesRead <= 0)
                        throw new EndOfStreamException("Meter has been Disconnected and stream reached to end! Connection is Lost!"); // this means end of stream
                    clientStream.Write(rcvBytes, offset, bytesRead);
                    remaining -= bytesRead;
                    offset += bytesRead;
                }
                // Rewound so the caller reads from the first byte; errorSb is cleared to mark a
                // successful read.
                clientStream.Seek(0, SeekOrigin.Begin);
                errorSb = null;
                return clientStream;
            }
            catch (Exception ex)
            {
                // Captures whatever arrived before the failure as hex in errorSb, so the partial
                // frame can be inspected after the throw.
                clientStream.Seek(0, SeekOrigin.Begin); 
                errorSb = new StringBuilder(Utility.ConvertToHexStringWithout(clientStream.ToArray()));
                // A socket read timeout surfaces as an IOException, and matching its message text
                // turns it into an Exception with message "Time Out". Other errors, including end
                // of stream, propagate as the same exception object.
                if (ex is IOException)
                {
                    if (ex.Message.Contains("not properly respond after a period of time"))
                    {
                        throw new Exception("Time Out");
                    }
                }
                throw ex;
            }
        }

        /// <summary>
        /// Returns whatever the meter has sent so far as one block, without knowing the length in
        /// advance.
        /// </summary>
        public override MemoryStream ReadBytes()
        {
            try
            {
                return this.ReadStream(this.listenerStream);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Reads in 1024-byte chunks: the first Read waits for data, and further chunks are taken
        /// only while DataAvailable reports bytes already buffered. Example: 1500 buffered bytes
        /// give reads of 1024 and then 476. If the peer has closed, the first Read returns 0,
        /// nothing is written and an empty stream comes back.
        /// </summary>
        private MemoryStream ReadStream(NetworkStream clientStream)
        {
            MemoryStream responseData = new MemoryStream();

            try
            {

                // A stream that cannot be read is reported as a lost connection.
                if (clientStream.CanRead)
                {
                    Byte[] myReadBuffer = new Byte[1024];

                    int numberOfBytesRead = 0;

                    // Incoming message may be larger than the buffer size. 
                    do
                    {
                        numberOfBytesRead = clientStream.Read(myReadBuffer, 0, myReadBuffer.Length);
                        responseData.Write(myReadBuffer, 0, numberOfBytesRead);
                    }
                    while (clientStream.DataAvailable);

                    return responseData;
                }
                else
                {

                    throw new EndOfStreamException("Meter has been Disconnected and stream reached to end! Connection is Lost!"); // this means end of stream

                }
            }
            catch (Exception ex)
            {
                // Error handling matches the fixed-length read: partial bytes go to errorSb as
                // hex, and a socket timeout becomes "Time Out".
                responseData.Seek(0, SeekOrigin.Begin);
                errorSb = new StringBuilder(Utility.ConvertToHexStringWithout(responseData.ToArray()));
                if (ex is IOException)
                {
                    if (ex.Message.Contains("not properly respond after a period of time"))
                    {
                        throw new Exception("Time Out");
                    }
                }
                throw ex;
            }
        }
        /// <summary>
        /// Closes the socket and stream through killTcpListener and returns true once that call has
        /// returned.
        /// </summary>
        public override bool killTheConnections()
        {
            try
            {
                this.killTcpListener();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Repeat calls do nothing, since each resource is set to null after it is closed.
        /// </summary>
        public bool killTcpListener()
        {
            try
            {
                if (this.listenerSocket != null)
                {
                    try
                    {
                        // Shutdown stops both directions first, and the finally makes sure Close
                        // still runs if Shutdown throws.
                        this.listenerSocket.Shutdown(SocketShutdown.Both);
                    }
                    finally
                    {
                        this.listenerSocket.Close();
                    }
                    this.listenerSocket = null;

                }
                // The stream is closed separately, after the socket. An exception in either step
                // makes this method return false.
                if (this.listenerStream != null)
                {
                    this.listenerStream.Close();
                    this.listenerStream = null;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Reports bytes already buffered on the stream without blocking. It needs the stream, so
        /// it cannot be used after killTcpListener.
        /// </summary>
        public override bool isDataAvailabale()
        {
            return listenerStream.DataAvailable;
        }
        public override string meterAddress()
        {
            return this.MeterIpTCPListener;
        }

        /// <summary>
        /// Async counterpart of SendBytes, with the same wrapping of failures into a disconnect
        /// message.
        /// </summary>
        public override async Task SendBytesAsync(List<byte> bytes)
        {
            try
            {
                await this.sendStreamAsync(bytes, this.listenerStream);
            }
            catch (Exception ex)
            {
                throw new Exception("Meter has been Disconnected While Sending Bytes" + ex.Message);
            }
        }

        private async Task sendStreamAsync(List<byte> sendBytes, NetworkStream stream)
        {

            try
            {
                await stream.WriteAsync(sendBytes.ToArray(), 0, sendBytes.Count);


            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Async counterpart of ReadBytes(int): returns exactly len bytes or throws.
        /// </summary>
        public override async Task<MemoryStream> ReadBytesAsync(int len)
        {
            try
            {
                return await this.ReadStreamAsync(this.listenerStream, len);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the same accumulate-until-len loop as the synchronous ReadStream, but each read
        /// goes through NetworkStreamExtensions.ReadAsyncWithTimeOut. A result of 0 or less is
        /// treated as the peer closing.
        /// </summary>
        private async Task<MemoryStream> ReadStreamAsync(NetworkStream stream, int len)
        {


            Byte[] buffer = new Byte[len];
            var mStream = new MemoryStream();
            try
            {
               
                int offset = 0;
                int remaining = buffer.Length;
                while (remaining > 0)
                {
                    var bytesRead = await NetworkStreamExtensions.ReadAsyncWithTimeOut(stream, buffer, offset, remaining);

                    if (bytesRead <= 0)
                        throw new EndOfStreamException("Meter has been Disconnected and stream reached to end! Connection is Lost!"); // this means end of stream
                    mStream.Write(buffer, offset, bytesRead);
                    remaining -= bytesRead;
                    offset += bytesRead;
                }
              
                mStream.Seek(0, SeekOrigin.Begin);
                errorSb = null;
                return mStream;

            }
            catch (Exception ex)
            {
                // Partial bytes are kept as hex in errorSb before rethrowing, and a matching
                // IOException message becomes "Time Out".
                mStream.Seek(0, SeekOrigin.Begin);
                errorSb = new StringBuilder(Utility.ConvertToHexStringWithout(mStream.ToArray()));
                if (ex is IOException)
                {
                    if (ex.Message.Contains("not properly respond after a period of time"))
                    {
                        throw new Exception("Time Out");
                    }
                }
                throw ex;
            }


        }

        public override async Task<MemoryStream> ReadBytesAsync()
        {
            try
            {
                return await this.ReadStreamAsync(this.listenerStream);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Async counterpart of the read-what-is-available method: chunks of up to 1024 bytes are
        /// read through ReadAsyncWithTimeOut while DataAvailable stays true.
        /// </summary>
        private async Task<MemoryStream> ReadStreamAsync(NetworkStream stream)
        {
            MemoryStream mStream = new MemoryStream();

            try
            {

                if (stream.CanRead)
                {
                    Byte[] myReadBuffer = new Byte[1024];

                    int numberOfBytesRead = 0;

                    // Incoming message may be larger than the buffer size. 
                    do
                    {
                        numberOfBytesRead = await NetworkStreamExtensions.ReadAsyncWithTimeOut(stream, myReadBuffer, 0, myReadBuffer.Length);
                        mStream.Write(myReadBuffer, 0, numberOfBytesRead);
                    }
                    while (stream.DataAvailable);

                    return mStream;
                }
                else
                {

                    throw new EndOfStreamException("Meter has been Disconnected and stream reached to end! Connection is Lost!"); // this means end of stream

                }
            }
            catch (Exception ex)
            {
                // Error reporting matches the other reads: hex of the partial data goes to
                // errorSb, and socket timeouts are mapped to "Time Out".
                mStream.Seek(0, SeekOrigin.Begin);
                errorSb = new StringBuilder(Utility.ConvertToHexStringWithout(mStream.ToArray()));
                if (ex is IOException)
                {
                    if (ex.Message.Contains("not properly respond after a period of time"))
                    {
                        throw new Exception("Time Out");
                    }
                }
                throw ex;
            }
        }
    }
}
