/*
 * Sends and receives meter bytes through the RF service, addressing the meter by the RF device id
 * given at construction. Every call builds a new RfToHeServices and passes the id along, so the
 * object keeps no connection state between calls. Send failures are rethrown as a new Exception
 * with a disconnection message, while read failures propagate unchanged.
 */
using DALRETEC.Atomic.RF;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;

namespace Hes.Models.TransportLayers
{
    public class RfConnectionManager : IConnectionManager
    {
        public override ConnectionTypes getConnectionType()
        {
            return ConnectionTypes.RFConnection;
        }

        /// <summary>
        /// Private and set only by the constructor; it is used both for routing and for
        /// meterAddress.
        /// </summary>
        string rfDevId { get; set; }

        public RfConnectionManager(string RfDevId)
        {
            this.rfDevId = RfDevId;
        }


        public override void SendBytes(List<byte> bytes)
        {
            try
            {
                IRfToHeServices service = new RfToHeServices();
                service.send(bytes, rfDevId);
            }
            catch (Exception ex)
            {
                // The message is the fixed text followed directly by the original message with no
                // separator, and only that text is kept.
                throw new Exception("Meter has been Disconnected While Sending Bytes" + ex.Message);
            }
        }

        public override MemoryStream ReadBytes(int len)
        {
            try
            {
                IRfToHeServices service = new RfToHeServices();
                List<byte> recbytes = service.receive(len, rfDevId);
                return new MemoryStream(recbytes.ToArray());
            }
            catch (Exception ex)
            {
                // A bare throw keeps the original exception and its stack trace, and the catch
                // adds nothing else.
                throw;
            }
        }

        public override MemoryStream ReadBytes()
        {
            try
            {
                IRfToHeServices service = new RfToHeServices();
                List<byte> recbytes = service.receive(rfDevId);
                return new MemoryStream(recbytes.ToArray());
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Puts a prefix before the id, so device id 42 gives "RF 42".
        /// </summary>
        public override string meterAddress()
        {
            return "RF " + rfDevId;

        }

        public override async Task SendBytesAsync(List<byte> bytes)
        {
            try
            {
                IRfToHeServices service = new RfToHeServices();
                await service.sendAsync(bytes, rfDevId);

            }
            catch (Exception ex)
            {
                throw new Exception("Meter has been Disconnected While Sending Bytes" + ex.Message);
            }
        }

        public override async Task<MemoryStream> ReadBytesAsync(int len)
        {
            try
            {
                IRfToHeServices service = new RfToHeServices();
                // The length is passed on to the service, and the returned list is copied into a
                // new MemoryStream positioned at its start.
                List<byte> recbytes = await service.receiveAsync(len, rfDevId);
                return new MemoryStream(recbytes.ToArray());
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
                IRfToHeServices service = new RfToHeServices();
                List<byte> recbytes = await service.receiveAsync(rfDevId);
                return new MemoryStream(recbytes.ToArray());
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
