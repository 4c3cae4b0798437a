/*
 * Resolves the DLMS meter object for a hex send before any bytes move. processAsync first calls
 * updateAMadeMeter, which returns a meter already registered in ConnectedMeters or builds and
 * registers a new one, then falls back to a plain registry lookup. A meter found either way leads
 * to SendReceiveStateHex, no meter leads to FindOrMakeMeterFailureStateHex, and an exception leads
 * to EndStateHex with a reading quality added. Every next state gets the same Meter,
 * readingQualities list, send string and mode, so results build up along the chain.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.HeadEndModels;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using Hes.Models;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.StateMachine.ChildrenHeStateHexSend
{
    public class FindOrMakeMeterStateHex : HeStateHex
    {
        /// <summary>
        /// Filled by processAsync and passed on as madeMeter, but only to SendReceiveStateHex.
        /// </summary>
        private DlmsCosemMeter madeOrFoundMeter = null;
       
        public override string STATE_TAG
        {
            get
            {
                return "FindOrMakeMeterStateHex ";
            }
        }
        public override async Task processAsync()
        {
            try
            {
                // The cast throws if the registered meter is not a DlmsCosemMeter; the catch below
                // turns that into a reading quality and EndStateHex.
                madeOrFoundMeter = (DlmsCosemMeter)updateAMadeMeter(Meter);

                if (madeOrFoundMeter != null)
                {
                    nextState = createNextState(nameof(SendReceiveStateHex));
                    return;
                }

                madeOrFoundMeter = (DlmsCosemMeter)ConnectedMeters.GetMeter(Meter);
                if (madeOrFoundMeter != null)
                {
                    nextState = createNextState(nameof(SendReceiveStateHex));
                    return;
                }
                nextState = createNextState(nameof( FindOrMakeMeterFailureStateHex));
            }
            catch (Exception ex)
            {
                // The error carries the state tag, with the exception message stored beside it and
                // attributed to the end point.
                readingQualities.Add(new ReadingQuality(new Error(STATE_TAG), ex.Message, SystemIdentifierCode.EndPoint));
                nextState = createNextState(nameof(EndStateHex));
            }

        }
        public override BaseState createNextState(string nextState)
        {
            // Any name other than the two matched here, EndStateHex included, falls through to
            // EndStateHex.
            if (nextState == nameof(SendReceiveStateHex))
            {
                return new SendReceiveStateHex() {
                    Meter = Meter,madeMeter = madeOrFoundMeter,
                    readingQualities = readingQualities, sendBytesString = sendBytesString,
                    sendOrReceive =sendOrReceive };
            }
            else if (nextState==nameof(FindOrMakeMeterFailureStateHex))
            {
                return new FindOrMakeMeterFailureStateHex() { Meter = Meter, readingQualities = readingQualities, sendBytesString = sendBytesString, sendOrReceive = sendOrReceive };
            }
            else
            {
                return new EndStateHex() { Meter = Meter, readingQualities = readingQualities, sendBytesString = sendBytesString, sendOrReceive = sendOrReceive };
            }
         
        }
        /// <summary>
        /// Looks up first and creates second, so an existing registry entry is returned as is and a
        /// new meter is built only when none is registered for m.
        /// </summary>
        internal static BaseMeter updateAMadeMeter(Meter m)
        {
            try
            {
                 BaseMeter bm1 = ConnectedMeters.GetMeter(m);
                if (bm1 == null)
                {
                    bm1 = addAMadeMeter(m);
                }
                return bm1;
            }
            catch (Exception )
            {
                throw;
            }

        }

        /// <summary>
        /// An RF interface gets a meter built from the name alone. Other protocols get one only
        /// when this side is the transport Client, using the server IP and port. The Server role,
        /// or any exception while building, yields null, which processAsync treats as not found.
        /// </summary>
        private static BaseMeter addAMadeMeter(Meter m)
        {
            try
            {
                MeterConnectionInterface mci = m.getActiveConnectionInteface();
                if (mci.ApplicationProtocol == ApplicationProtocol.RF)
                {
                    BaseMeter bm2 = new MeterFactory().createMeterRf(m.Name);
                    ConnectedMeters.AddMeter(bm2);
                    return bm2;
                }
                else
                {
                    if (mci.transportLayer.BeltemexClientServerRole == Contracts.ProtocolsModels.TransportLayers.ServerOrClient.Client)
                    {
                        BaseMeter bm2 = new MeterFactory().createMeter(m.Name, m.meterConnectionInterface.networkLayer.ServertIp,
                        m.meterConnectionInterface.transportLayer.ServerPort, m.meterConnectionInterface.ApplicationProtocol);
                        ConnectedMeters.AddMeter(bm2);
                        return bm2;
                    }
                    else
                    {
                        return null;
                    }
                }

            }
            catch (Exception )
            {
                return null;
            }

        }
       
    }
}
