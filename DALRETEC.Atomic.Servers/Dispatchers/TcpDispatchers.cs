/*
 * Accepts TCP connections and runs one protocol session per socket until ServerManager's
 * KillListener flag is set. The pool dispatcher launches a fixed number of accept loops that share
 * one listener and one factory, while the other dispatcher runs a single loop itself. For each
 * socket, the factory's socket property is set before CreateMeter and the meter is wrapped in a
 * protocol. The meter's logs are muted for the session unless public-association logging is
 * enabled.
 */
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Servers.ProtocolsFactories;
using DALRETEC.Atomic.Servers.TCP;
using Hes.Models;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Contracts;

namespace DALRETEC.Atomic.Servers.Dispatchers
{
    class TcpPoolDispatcher : ITcpDispatcher
    {
        private int _ThreadPoolNumber;
        public TcpPoolDispatcher(int ThreadPoolNumber)
        {
            _ThreadPoolNumber = ThreadPoolNumber;
        }
        public async Task startDispatching(TcpListener listener, ITcpProtocolFactory protoFactory, int port, ApplicationProtocol prtcl = ApplicationProtocol.NotDetermined)
        {
            // The loops are not awaited, so this returns as soon as they are launched, and a count
            // of zero starts none.
            for (int i = 0; i < _ThreadPoolNumber; i++)
            {
                TcpDispatchLoop dl = new TcpDispatchLoop(listener, protoFactory, port, prtcl);

                dl.rundispatcherAsync();
            }
        }
    }

    class TcpDispatchLoop
    {
        private TcpListener listener;
        private ITcpProtocolFactory protoFactory;
        private int port;
        private ApplicationProtocol protocol;

        public TcpDispatchLoop(TcpListener listener, ITcpProtocolFactory protoFactory, int port, ApplicationProtocol prtcl = ApplicationProtocol.NotDetermined)
        {
            this.listener = listener;
            this.protoFactory = protoFactory;
            this.port = port;
            this.protocol = prtcl;
        }

        public async Task rundispatcherAsync()
        {
            // KillListener is checked before each accept and again before the session starts. An
            // exception in one pass leaves the loop running.
            while (!ServerManager.Instance.KillListener)
            {
                try
                {
                    listener.Start();

                    Socket clntSock = await listener.AcceptSocketAsync();
                    if (!clntSock.IsConnected())
                        continue;

                    BaseMeter meter;
                    // Every loop shares this factory, and CreateMeter reads its socket property.
                    // The lock keeps each set-and-create pair from mixing with another loop's
                    // socket.
                    lock (protoFactory)
                    {
                        protoFactory.socket = clntSock;
                        meter = protoFactory.CreateMeter();
                    }
                    var protocol = protoFactory.CreateProtocol(meter);
                    if (!ServerManager.Instance.KillListener)
                    {
                        // The as-casts with ?. skip muting and unmuting for meters that are not a
                        // DlmsCosemMeter.
                        if(!ConfigurableConsts.PublicAssociationLogEnabled)
                            (meter as DlmsCosemMeter)?.muteLogs();

                        await protocol.handleclient();
                        (meter as DlmsCosemMeter)?.unMuteLogs();
                    }
                }
                catch (Exception)
                {

                }
            }
        }
    }

    public class TcpThreadPerDispatcher : ITcpDispatcher
    {
        public async Task startDispatching(TcpListener listener, ITcpProtocolFactory protoFactory, int port, ApplicationProtocol prtcl = ApplicationProtocol.NotDetermined)
        {
            while (!ServerManager.Instance.KillListener)
            {
                try
                {
                    listener.Start();

                    Socket clntSock = await listener.AcceptSocketAsync();

                    // No lock is taken here because this single loop sets the socket and creates
                    // the meter in sequence.
                    protoFactory.socket = clntSock;
                    BaseMeter meter = protoFactory.CreateMeter();
                    var protocol = protoFactory.CreateProtocol(meter);
                    // Here the casts throw for a meter that is not a DlmsCosemMeter. handleclient
                    // is not awaited, so the loop returns to accept while the session runs.
                    if (!ServerManager.Instance.KillListener)
                    {
                        if (!ConfigurableConsts.PublicAssociationLogEnabled)
                            ((DlmsCosemMeter)meter).muteLogs();

                        protocol.handleclient();
                        ((DlmsCosemMeter)meter).unMuteLogs();
                    }
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
