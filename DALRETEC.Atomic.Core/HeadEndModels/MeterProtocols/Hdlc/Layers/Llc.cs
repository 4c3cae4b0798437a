/*
 * Adds and checks the three-byte LLC header in front of a pdu: destination LSAP, source LSAP with
 * bit 0 marking command or response, and a quality byte. addHeaderTrailers prefixes the header.
 * removeHeaderTrailers pops the header, validates each byte through controlLlcHeaders and returns
 * the rest. Building defaults to a command and stripping defaults to a response, matching a side
 * that sends commands and receives replies.
 */
using DALRETEC.Atomic.Common;
using System;
using System.Collections.Generic;
using Contracts;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.Layers
{
   public  class Llc
    {
        const byte DESTINATION_LSAP = 0xe6;
        const byte SOURCE_LSAP = 0xe6;
        const byte LLC_QUALITY = 0x00;

        public enum CommandOrResponse
        {
            Command,
            Response
        }
        /// <summary>
        /// The three LLC bytes, then the pdu.
        /// </summary>
        public static List<byte> addHeaderTrailers(List<byte> pdu, CommandOrResponse comResp = CommandOrResponse.Command)
        {
            try
            {
                ByteBuffer buffer = new ByteBuffer();
                buffer.pushUInt8(DESTINATION_LSAP, ByteBuffer.BeginEnd.end);
                // The source byte starts from the destination constant rather than SOURCE_LSAP.
                // Both hold 0xe6, so only bit 0 tells them apart.
                byte sourceControl = DESTINATION_LSAP;
                switch (comResp)
                {
                    case CommandOrResponse.Command:
                        // 0xe6 already has bit 0 clear, so a command keeps 0xe6, while a response
                        // below becomes 0xe7.
                        sourceControl = (byte)Utility.ClearBit(sourceControl, 0);
                        break;
                    case CommandOrResponse.Response:
                        sourceControl = (byte)Utility.SetBit(sourceControl, 0);
                        break;
                }
                
                buffer.pushUInt8(sourceControl, ByteBuffer.BeginEnd.end);
                buffer.pushUInt8(LLC_QUALITY, ByteBuffer.BeginEnd.end);
                buffer.pushBytes(pdu, ByteBuffer.BeginEnd.end);
                return buffer.bytes;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static List<byte> removeHeaderTrailers(List<byte> LLCPacket, CommandOrResponse comResp = CommandOrResponse.Response)
        {
            try
            {
                ByteBuffer buffer = new ByteBuffer(LLCPacket);
                // The three header bytes are popped from the front in order, and whatever remains
                // in the buffer is returned as the pdu.
                byte desLsap = buffer.popUInt8();
                byte srcLsap = buffer.popUInt8();
                byte llcQuality = buffer.popUInt8(); // LLC_QUALITY=0x00; we need check it when decode packet.
                // Validation runs after popping, so on a mismatch it throws and the caller gets no
                // pdu back.
                controlLlcHeaders(desLsap, srcLsap, llcQuality, comResp);
                return buffer.bytes;
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// control LLC headers parameters
        /// </summary>
        /// <param name="desLsap">Destination LSAP</param>
        /// <param name="srcLsap">Source LSAP</param>
        /// <param name="llcQuality">LLC Quality</param>
        private static void controlLlcHeaders(byte desLsap, byte srcLsap, byte llcQuality, CommandOrResponse comResp = CommandOrResponse.Response)
        {
            #region debug code
            try
            {
                // The checks stop at the first mismatch, and each message names the field and its
                // received value in decimal.
                if (desLsap != DESTINATION_LSAP)
                    throw new Exception("LLC paramters problem Destination LSAP= " + desLsap);
                // The expected source byte is rebuilt exactly as addHeaderTrailers builds it, so
                // an incoming response must carry the response bit.
                byte temp = DESTINATION_LSAP;
                switch (comResp)
                {
                    case CommandOrResponse.Command:
                        temp = (byte)Utility.ClearBit(temp, 0 );
                        break;
                    case CommandOrResponse.Response:
                        temp = (byte)Utility.SetBit(temp, 0);
                        break;
                }
                if (srcLsap != temp)
                    throw new Exception("LLC paramters problem Source LSAP= " + srcLsap);
                if (llcQuality != LLC_QUALITY)
                    throw new Exception("LLC paramters problem LLC Quality= " + llcQuality);
            }
            catch (Exception ex)
            {
                throw;
            }
            #endregion
        }


    }
}
