/*
 * Manages one TCP connection to a meter. The constructor creates an IPv4 or IPv6 client to suit
 * the target, connects within the given timeout and sets the stream's ReadTimeout, and every send
 * and read goes through clientStream. Fixed-length reads loop until exactly len bytes arrive.
 * Burst reads loop only while DataAvailable is true. A failed read stores the bytes it had already
 * received as hex in errorSb, and a successful fixed-length read clears errorSb. The async reads
 * wait through ReadAsyncWithTimeOut, so ReadTimeout also bounds them. killTheConnections closes
 * the stream and then the client.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Hes.Models.TransportLayers
{
    public class TcpClientConnectionManager : IConnectionManager
    {
        /// <summary>
        /// Stays null until the constructor has connected and obtained the stream; every read,
        /// write and isDataAvailabale call goes through it.
        /// </summary>
        public NetworkStream clientStream;
        public TcpClient tcpClient;

        public override ConnectionTypes getConnectionType()
        {
            return ConnectionTypes.TcpClient;
        }

        /// <summary>
        /// readTimeOut is used both as the connect wait, in milliseconds, and as the stream
        /// ReadTimeout.
        /// </summary>
        public TcpClientConnectionManager(IPAddress ipTarget, int portTarget, int readTimeOut)
        {
            try
            {
                switch (ipTarget.AddressFamily)
                {
                    case AddressFamily.InterNetworkV6:
                        // An IPv6 target needs an IPv6 socket; every other family uses the default
                        // IPv4 client.
                        tcpClient = new TcpClient(AddressFamily.InterNetworkV6);
                        break;
                    case AddressFamily.InterNetwork:
                    case AddressFamily.Unknown:
                    case AddressFamily.Unspecified:
                    default:
                        tcpClient = new TcpClient();
                        break;
                }
                ;

                // Wait returns false after the timeout, but the connect attempt is not cancelled
                // and keeps running until Close below.
                if (!tcpClient.ConnectAsync(ipTarget.ToString(), portTarget).Wait(readTimeOut))
                {
                    throw new Exception("Time Out");
                }

                // GetStream is reached only after the connect completed within the wait, because
                // the timed-out case has already thrown.
                clientStream = tcpClient.GetStream();
                // This one value bounds the connect wait, every sync Read and the polling in
                // ReadAsyncWithTimeOut. Example: readTimeOut 5000 allows up to 5 s to connect and
                // then up to 5 s for each read.
                clientStream.ReadTimeout = readTimeOut;

            }
            catch (Exception ex)
            {
                // Disposes a client that half-connected, so no socket is leaked when the
                // constructor fails.
                if (tcpClient != null) { tcpClient.Close(); }
                if (clientStream != null) { clientStream.Close(); }
                // throw ex resets the stack trace to this point.
                throw ex;
            }
        }

        /// <summary>
        /// Any write failure becomes a new Exception whose text is the disconnect message followed
        /// directly by the original message, with no separator.
        /// </summary>
        public override void SendBytes(List<byte> bytes)
        {
            try
            {
                sendStream(bytes, clientStream);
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
                // The whole list is written in one call; Count matches the length of the array
                // built from it.
                stream.Write(sendBytes.ToArray(), 0, sendBytes.Count);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override MemoryStream ReadBytes(int len)
        {
            try
            {
                return ReadStream(clientStream, len);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Loops until exactly len bytes arrive. Example: len 10 read as 4 then 6 takes two passes,
        /// and a read returning 0 means the peer closed.
        /// </summary>
        private MemoryStream ReadStream(NetworkStream stream, int len)
        {
            // This allocation sits outside the try, so a negative len throws before errorSb is
            // touched. A len of 0 skips the loop and returns an empty stream with errorSb cleared.
            byte[] buffer = new byte[len];
            MemoryStream mStream = new MemoryStream();
            try
            {
                int offset = 0;
                int remaining = buffer.Length;
                while (remaining > 0)
                {                    
                    // Blocks until at least one byte arrives or ReadTimeout passes. It may return
                    // fewer than remaining bytes, which is why offset and remaining are advanced.
                    int bytesRead = stream.Read(buffer, offset, remaining);
                    if(bytesRead <= 0)
                        throw new EndOfStreamException("Meter has been Disconnected and stream reached to end! Connection is Lost!");

                    mStream.Write(buffer, offset, bytesRead);
                    remaining -= bytesRead;
                    offset += bytesRead;
                }
                // Rewinds the stream so the caller reads the message from its first byte.
                mStream.Seek(0, SeekOrigin.Begin);
                // Clears the saved bytes of any earlier failed read.
                errorSb = null;
                return mStream;
            }
            catch (Exception ex)
            {
                mStream.Seek(0, SeekOrigin.Begin);
                // Keeps the bytes received before the failure, as hex, for
                // errorReceivedBytesString.
                errorSb = new StringBuilder(Utility.ConvertToHexStringWithout(mStream.ToArray()));
                // EndOfStreamException is itself an IOException, so a peer disconnect enters this
                // branch too. Its message lacks the timeout text, so it is rethrown unchanged
                // below.
                if (ex is IOException)
                {
                    // Sync reads that pass ReadTimeout fail with an IOException carrying this
                    // text; matching on the text turns it into the shared "Time Out" error.
                    if (ex.Message.Contains("not properly respond after a period of time"))
                    {
                        throw new Exception("Time Out");
                    }
                }
                throw ex;
            }
        }

        public override MemoryStream ReadBytes()
        {
            try
            {
                return ReadStream(clientStream);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads one burst: it loops while DataAvailable is true, so a message split across network
        /// gaps may come back partial.
        /// </summary>
        private MemoryStream ReadStream(NetworkStream stream)
        {
            MemoryStream mStream = new MemoryStream();

            try
            {
                // If the stream cannot be read, the method throws the disconnect error, and the
                // catch still records whatever had been buffered.
                if (stream.CanRead)
                {


                    byte[] myReadBuffer = new byte[1024];
                    int numberOfBytesRead = 0;

                    // The do-while always makes at least one Read, blocking up to ReadTimeout even
                    // when no data is waiting. If the peer has closed, that Read returns 0,
                    // nothing is written and the loop ends, so an empty stream comes back instead
                    // of the disconnect error the fixed-length read raises.
                    do
                    {
                        // Incoming message may be larger than the buffer size.                    
                        numberOfBytesRead = stream.Read(myReadBuffer, 0, myReadBuffer.Length);
                        // Position is left at the end, unlike the fixed-length read, so callers
                        // must seek before reading.
                        mStream.Write(myReadBuffer, 0, numberOfBytesRead);
                    }
                    while (stream.DataAvailable);
                    // Unlike the fixed-length read, a success here does not touch errorSb, so
                    // errorSb keeps whatever an earlier failure stored.
                    return mStream;

                }
                else
                {
                    throw new EndOfStreamException("Meter has been Disconnected and stream reached to end! Connection is Lost!");

                }
            }

            catch (Exception ex)
            {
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

        /// <summary>
        /// killTcpClient catches its own errors, so this method returns true whenever that call
        /// returns.
        /// </summary>
        public override bool killTheConnections()
        {
            try
            {
                killTcpClient();

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public bool killTcpClient()
        {
            try
            {
                // The null checks cover a constructor that failed before the stream or client was
                // assigned. Both fields keep their closed objects, so later sends or reads throw
                // instead of reconnecting.
                if (clientStream != null)
                {
                    clientStream.Close();
                }
                if (tcpClient != null)
                {
                    tcpClient.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public override bool isDataAvailabale()
        {
            // Throws if the constructor did not finish, because clientStream is then null.
            return clientStream.DataAvailable;
        }

        /// <summary>
        /// Wraps failures the same way as SendBytes. The write itself is awaited with no timeout of
        /// its own.
        /// </summary>
        public override async Task SendBytesAsync(List<byte> bytes)
        {
            try
            {
                await sendStreamAsync(bytes, clientStream);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override async Task<MemoryStream> ReadBytesAsync(int len)
        {
            try
            {
                return await ReadStreamAsync(clientStream, len);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override async Task<MemoryStream> ReadBytesAsync()
        {
            try
            {
                return await ReadStreamAsync(clientStream);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// A timeout here does not throw. ReadAsyncWithTimeOut returns 0, nothing is written and
        /// DataAvailable is false, so an empty stream is returned. Example: if no byte arrives
        /// within a 5000 ms ReadTimeout, the caller gets a stream of length 0.
        /// </summary>
        private async Task<MemoryStream> ReadStreamAsync(NetworkStream stream)
        {
            
            MemoryStream mStream = new MemoryStream();

            try
            {
                if (stream.CanRead)
                {


                    byte[] myReadBuffer = new byte[1024];
                    int numberOfBytesRead = 0;

                    do
                    {
                        // Incoming message may be larger than the buffer size.                    
                        numberOfBytesRead = await stream.ReadAsyncWithTimeOut( myReadBuffer, 0, myReadBuffer.Length);
                        // After a 0-byte timeout return this writes nothing, so a burst that stops
                        // arriving yields whatever was collected up to that point.
                        mStream.Write(myReadBuffer, 0, numberOfBytesRead);
                    }
                    while (stream.DataAvailable);
                    // As in the sync burst read, the position is left at the end of the data.
                    return mStream;

                }
                else
                {
                    throw new EndOfStreamException("Meter has been Disconnected and stream reached to end! Connection is Lost!");

                }
            }

            catch (Exception ex)
            {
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

        /// <summary>
        /// Async counterpart of the fixed-length read, with the same offset and remaining
        /// bookkeeping and the same handling of errorSb on success and failure.
        /// </summary>
        private async Task<MemoryStream> ReadStreamAsync(NetworkStream stream, int len)
        {
            byte[] buffer = new byte[len];
            MemoryStream mStream = new MemoryStream();
            try
            {
                int offset = 0;
                int remaining = buffer.Length;
                while (remaining > 0)
                {
                    // A timeout returns 0 here, so it surfaces as the disconnect
                    // EndOfStreamException, not "Time Out".
                    int bytesRead = await stream.ReadAsyncWithTimeOut(buffer, offset, remaining);
                    if (bytesRead <= 0)
                        throw new EndOfStreamException("Meter has been Disconnected and stream reached to end! Connection is Lost!");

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
                mStream.Seek(0, SeekOrigin.Begin);
                errorSb = new StringBuilder(Utility.ConvertToHexStringWithout(mStream.ToArray()));
                if (ex is IOException)
                {
                    // On this path a timeout has already become an EndOfStreamException, so the
                    // "Time Out" mapping applies only to an IOException carrying that text from
                    // the underlying ReadAsync.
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
