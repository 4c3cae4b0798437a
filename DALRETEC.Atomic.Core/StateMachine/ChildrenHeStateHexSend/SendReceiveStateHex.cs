/*
 * Performs the byte exchange with a resolved DLMS meter and logs each direction. processAsync
 * branches on sendOrReceive: SendOnly sends, ReceiveAfterSend sends and then stores the reply as a
 * hex string, and the other two modes throw. Exceptions become reading qualities, and each
 * transition goes to EndStateHex, which takes over the result fields.
 */
using Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Contracts.HeadEndHex;
using System.Linq;
using DALRETEC.Atomic.Common.Extensions;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Core.Command;
using Hes.Models;

namespace DALRETEC.Atomic.Core.StateMachine.ChildrenHeStateHexSend
{
    public class SendReceiveStateHex : HeStateHex
    {
        public override string STATE_TAG
        {
            get
            {
                return "SendReceiveStateHex";
            }
        }

        /// <summary>
        /// Supplied by FindOrMakeMeterStateHex; processAsync and both log methods dereference it.
        /// </summary>
        public HeadEndModels.Meter.DlmsCosemMeter madeMeter { get; set; }


        public override async Task processAsync()
        {
            try
            {
                switch (sendOrReceive)
                {
                    case SendOrReceive.SendOnly:
                        //send
                        await madeMeter.sendBytes(sendBytes);
                        logSending(sendBytes.toString());

                        // Set only after the send finished without throwing; the catch path leaves
                        // it unchanged.
                        totalSuccess = true;
                        nextState = createNextState(nameof(EndStateHex));
                        break;

                    case SendOrReceive.ReceiveOnly:
                    case SendOrReceive.SendAfterReceive:
                        // The throw lands in the catch below, so these modes end with an error
                        // reading quality instead of escaping processAsync.
                        throw new NotImplementedException("ReceiveOnly and SendAfterReceive are not implemented yet");

                    case SendOrReceive.ReceiveAfterSend:
                        //send
                        await madeMeter.sendBytes(sendBytes);
                        logSending(sendBytes.toString());

                        //receive
                        List<byte> bytes = await madeMeter.receiveBytes();
                        // An empty reply skips the log entry but is still converted below, so
                        // receiveBytesString is set either way.
                        if (bytes.Count > 0) logReceiving(bytes.toString());
                        receiveBytesString = bytes.ToArray().ConvertToHexStringWithout();

                        totalSuccess = true;
                        nextState = createNextState(nameof(EndStateHex));
                        break;
                    

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                readingQualities.Add(new ReadingQuality(new Error(ex.Message), SystemIdentifierCode.ReadingSystem));
                nextState = createNextState(nameof(EndStateHex));
            }
        }

        public void logSending(string hex)
        {
            // Outgoing entry: a fresh APDU and the true flag, a null device name when the meter
            // has none, and the address from the meter's connection manager.
            var meterHex = CommandMaker.toMeterHex(new APDU(), hex,true, madeMeter.LogicalDeviceName==null?null: madeMeter.LogicalDeviceName.DeviceName, madeMeter.ConManager.meterAddress());
            DB_Logger.AddToMeterHexLog(meterHex);

        }
        public void logReceiving(string hex)
        {

            // Incoming counterpart of logSending, built through CommandHex with an empty first
            // argument and the false flag.
            var meterHex = CommandHex.toMeterHex("", hex, false, madeMeter.LogicalDeviceName == null ? null : madeMeter.LogicalDeviceName.DeviceName, madeMeter.ConManager.meterAddress());
            DB_Logger.AddToMeterHexLog(meterHex);
        }
        /// <summary>
        /// The argument is ignored: every transition goes to EndStateHex, which carries
        /// receiveBytesString and totalSuccess on to the output.
        /// </summary>
        public override BaseState createNextState(string nextState)
        {
            return new EndStateHex()
            {
                Meter = Meter,
                readingQualities = readingQualities,
                receiveBytesString= receiveBytesString,
                sendBytesString = sendBytesString,
                sendOrReceive = sendOrReceive,
                totalSuccess = totalSuccess
            };
        }
    }
}
