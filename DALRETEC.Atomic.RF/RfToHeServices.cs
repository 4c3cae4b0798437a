/*
 * Forwards each call to a HeadEndServiceClient that is created for that call and closed after it
 * returns. Outgoing bytes go out as a hex string, and replies come back as an RfRequest whose
 * MainPacket hex text is turned back into bytes. A missing reply throws instead of returning. The
 * async methods mirror the blocking ones one for one.
 */
using DALRETEC.Atomic.Common.RfService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.RF
{
    public class RfToHeServices : IRfToHeServices
    {
        public void send(List<byte> bytes, string rfDevId)
        {
            // No client is kept between calls, so a send and a later receive are linked only by
            // rfDevId.
            HeadEndServiceClient serv = new HeadEndServiceClient();
            serv.SendRequest(Contracts.Utility.ConvertToHexStringWithout(bytes.ToArray()), rfDevId);
            serv.Close();
        }

        public List<byte> receive(int len , string rfDevId)
        {
            HeadEndServiceClient serv = new HeadEndServiceClient();
            // len goes to the service unchanged. The returned list's size comes from MainPacket,
            // not from len.
            RfRequest rec = serv.RecieveResponses(len, rfDevId);
            // Closing before the check below releases the client even when no answer arrives.
            serv.Close();
            // A null reply and a reply without MainPacket both count as no answer. Either one
            // throws a plain Exception rather than returning an empty list.
            if (rec == null || rec.MainPacket == null)
            {
                throw new Exception("No answer from RF meter");
            }
            return Contracts.Utility.FillBytesByHexString(rec.MainPacket);

        }
        public List<byte> receive(string rfDevId )
        {
            HeadEndServiceClient serv = new HeadEndServiceClient();
            // This is the same as the sized overload, but the request carries no byte count.
            RfRequest rec = serv.RecieveResponsesWithoutLen(rfDevId);
            serv.Close();
            if (rec == null || rec.MainPacket == null)
            {
                throw new Exception("No answer from RF meter");
            }
            return Contracts.Utility.FillBytesByHexString(rec.MainPacket);

        }

        public void FinishReadProcess(string logicalName)
        {
            HeadEndServiceClient serv = new HeadEndServiceClient();
            // The read is ended by logicalName, not by the RF device ID used for sending and
            // receiving.
            serv.FinishReadProcess(logicalName);
            serv.Close();

        }

        public async Task sendAsync(List<byte> bytes, string rfDevId)
        {
            HeadEndServiceClient serv = new HeadEndServiceClient();
            // Awaiting first keeps the client open until the send completes, and only then is it
            // closed.
            await serv.SendRequestAsync(Contracts.Utility.ConvertToHexStringWithout(bytes.ToArray()), rfDevId);
            serv.Close();
        }

        public async Task<List<byte>> receiveAsync(int len, string rfDevId)
        {
            HeadEndServiceClient serv = new HeadEndServiceClient();
            RfRequest rec = await serv.RecieveResponsesAsync(len, rfDevId);
            // Close runs only after the awaited reply has arrived.
            serv.Close();
            if (rec == null || rec.MainPacket == null)
            {
                throw new Exception("No answer from RF meter");
            }
            return Contracts.Utility.FillBytesByHexString(rec.MainPacket);
        }

        public async Task<List<byte>> receiveAsync(string rfDevId)
        {
            HeadEndServiceClient serv = new HeadEndServiceClient();
            RfRequest rec = await serv.RecieveResponsesWithoutLenAsync(rfDevId);
            serv.Close();
            // This has the same no-answer rule as the blocking overload.
            if (rec == null || rec.MainPacket == null)
            {
                throw new Exception("No answer from RF meter");
            }
            return Contracts.Utility.FillBytesByHexString(rec.MainPacket);
        }

        public async Task FinishReadProcessAsync(string logicalName)
        {
            HeadEndServiceClient serv = new HeadEndServiceClient();
            // Like the other async methods, this closes the client only after the awaited call
            // finishes.
            await serv.FinishReadProcessAsync(logicalName);
            serv.Close();
        }
    }
}
