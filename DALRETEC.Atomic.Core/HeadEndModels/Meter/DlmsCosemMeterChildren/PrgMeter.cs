/*
 * Adapts the generic DLMS/COSEM meter for one device family by overriding only the send path.
 * Before each request, synchronous or async, any bytes already waiting on the connection are read
 * into the protocol layer; then the request is sent and its reply returned. Everything else comes
 * from DlmsCosemMeter.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using Hes.Models.TransportLayers;
using System;
using System.CodeDom;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Contracts;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren
{
    public class PrgMeter : DlmsCosemMeter
    {
        public PrgMeter(Socket metersocket, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper)
           : base(metersocket, prtcl) { }

        public PrgMeter(string logicalDevName, IPAddress meterIp, int port, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper)
            : base(logicalDevName, meterIp, port, prtcl)
        {

        }

        public PrgMeter() : base()
        {
        }

        /// <summary>
        /// ConManager must be set before this is called, since its isDataAvailabale check runs
        /// first. Exceptions from either step reach the caller unchanged.
        /// </summary>
        public override async Task<APDU> SendAndReceivePacketAsync(APDU sendingPacket)
        {
            try
            {


                //1. data left in serialPort- make it to byteList 
                if (this.ConManager.isDataAvailabale())
                    await this.meterProtcol.receiveByteListAsync();


                //2. send data and receive data
                return await this.meterProtcol.SendAndReceivePacketAsync(sendingPacket);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Same order as the async version: leftover bytes are read first, so the reply is read
        /// only after they have been consumed.
        /// </summary>
        public override APDU SendAndReceivePacket(APDU sendingPacket)
        {
            try
            {
                //1. data left in serialPort- make it to byteList 
                if (this.ConManager.isDataAvailabale())
                    this.meterProtcol.receiveByteList();


                //2. send data and receive data
                return this.meterProtcol.SendAndReceivePacket(sendingPacket);
            }
            catch (Exception)
            {
                throw;
            }
        }


    }
}
