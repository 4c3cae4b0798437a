/*
 * Pairs each meter protocol with a factory that builds the meter object and the protocol session
 * around it. The abstract root holds the IServer that each protocol is given. The TCP base adds a
 * socket property, which a dispatcher must set before calling CreateMeter; CreateMeter passes that
 * socket and a meter-type string to MeterFactory. CreateProtocol then wraps the meter together
 * with the server. Factories without a socket throw on CreateMeter, so their callers must build
 * meters another way.
 */
using Contracts;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Servers.Protocols;
using DALRETEC.Atomic.Servers.ProtocolsFactories.TcpProtocolFactories;
using Hes.Models;
using System;
using System.Net.Sockets;

namespace DALRETEC.Atomic.Servers.ProtocolsFactories
{
    /// <summary>
    /// Abstract base for socket-based factories. Its own overrides only throw, so each concrete
    /// factory must override both methods.
    /// </summary>
    public abstract class ITcpProtocolFactory : IProtocolFactory
    {
        /// <summary>
        /// Written by the dispatcher for each accepted connection and read by CreateMeter. Because
        /// it is a single property, a factory shared between loops needs the caller to pair the set
        /// and the create under a lock.
        /// </summary>
        public Socket socket { get; set; }
        public override IProtocol CreateProtocol(BaseMeter meterParent)
        {
            throw new NotImplementedException();
        }

        public override BaseMeter CreateMeter()
        {
            throw new NotImplementedException();
        }
    }

    class Solrifen3PhaseDataNotificationFactory : ITcpProtocolFactory
    {
        public Solrifen3PhaseDataNotificationFactory(DALRETEC.Atomic.Servers.Servers.IServer server)
        {
            this.server = server;
        }

        public override IProtocol CreateProtocol(BaseMeter meterParent)
        {
            return new Solrifen3PhaseDataNotificationProtocol(server, meterParent);
        }

        public override BaseMeter CreateMeter()
        {
            Core.HeadEndModels.Meter.MeterFactory m = new Core.HeadEndModels.Meter.MeterFactory();
            // Uses the same meter-type string as the generic DLMS and TCP notification factories;
            // only the protocol created differs.
            return m.createMeter(socket, "FID2");
        }
    }
    public class DLMSProtocoSoldaroFactory : ITcpProtocolFactory
    {
        public DLMSProtocoSoldaroFactory(DALRETEC.Atomic.Servers.Servers.IServer server)
        {
            this.server = server;
        }

        public override IProtocol CreateProtocol(BaseMeter meterParent)
        {
            return new DALRETEC.Atomic.Servers.Protocols.DLMSProtocolSoldaRo(server, meterParent);
        }

        public override BaseMeter CreateMeter()
        {
            Core.HeadEndModels.Meter.MeterFactory m = new Core.HeadEndModels.Meter.MeterFactory();
            // Uses a meter-type string different from the other DLMS factories, so the meter built
            // for this protocol differs as well.
            return m.createMeter(socket, "OLDHXE");
        }
    }

    public class DLMSProtocolFactory : ITcpProtocolFactory
    {
        public DLMSProtocolFactory(DALRETEC.Atomic.Servers.Servers.IServer server)
        {
            this.server = server;
        }

        public override IProtocol CreateProtocol(BaseMeter meterParent)
        {
            return new DALRETEC.Atomic.Servers.Protocols.DLMSProtocol(server, meterParent);
        }

        public override BaseMeter CreateMeter()
        {
            Core.HeadEndModels.Meter.MeterFactory m = new Core.HeadEndModels.Meter.MeterFactory();
            return m.createMeter(socket, "FID2");
        }
    }

    public class DLMSProtocolSelriViaFactory : ITcpProtocolFactory
    {
        public DLMSProtocolSelriViaFactory(DALRETEC.Atomic.Servers.Servers.IServer server)
        {
            this.server = server;
        }

        public override IProtocol CreateProtocol(BaseMeter meterParent)
        {
            return new DALRETEC.Atomic.Servers.Protocols.DLMSProtocolSelriVia(server, meterParent);
        }

        public override BaseMeter CreateMeter()
        {
            Core.HeadEndModels.Meter.MeterFactory m = new Core.HeadEndModels.Meter.MeterFactory();
            return m.createMeter(socket, "LYE");
        }
    }
    public class HDLCProtocolFactory : ITcpProtocolFactory
    {
        public HDLCProtocolFactory(DALRETEC.Atomic.Servers.Servers.IServer server)
        {
            this.server = server;
        }

        public override IProtocol CreateProtocol(BaseMeter meterParent)
        {
            return new DALRETEC.Atomic.Servers.Protocols.HDLCProtocol(server, meterParent);
        }

        public override BaseMeter CreateMeter()
        {
            Core.HeadEndModels.Meter.MeterFactory m = new Core.HeadEndModels.Meter.MeterFactory();
            // Only this factory passes an application protocol to MeterFactory, selecting HDLC
            // instead of leaving it to MeterFactory's default.
            return m.createMeter(socket, "FID2", ApplicationProtocol.Hdlc);
        }
    }
    /// <summary>
    /// Root factory that holds the server handed to each protocol and declares meter and protocol
    /// creation. The parameterless CreateProtocol returns null unless it is overridden.
    /// </summary>
    public abstract class IProtocolFactory
    {
        public DALRETEC.Atomic.Servers.Servers.IServer server { get; set; }
        public abstract DALRETEC.Atomic.Servers.Protocols.IProtocol CreateProtocol(Hes.Models.BaseMeter meterParent);
        public abstract BaseMeter CreateMeter();
        public virtual DALRETEC.Atomic.Servers.Protocols.IProtocol CreateProtocol()
        {
            return null;
        }
    }

    /// <summary>
    /// Not socket-based: CreateMeter throws, so protocols from this factory must receive a meter
    /// that was built elsewhere.
    /// </summary>
    public class MissCallWakeUpProtocolFactory : IProtocolFactory
    {
        public MissCallWakeUpProtocolFactory(DALRETEC.Atomic.Servers.Servers.IServer server)
        {
            this.server = server;
        }

        public override IProtocol CreateProtocol(BaseMeter meterParent)
        {
            return new MissCallWakeUpProtocol(server, meterParent);
        }

        public override BaseMeter CreateMeter()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Factory for TCP push notifications. It builds the same meter type as the generic DLMS
    /// factory.
    /// </summary>
    class TcpDataNotificationProtocolFactory : ITcpProtocolFactory
    {
        public TcpDataNotificationProtocolFactory(DALRETEC.Atomic.Servers.Servers.IServer server)
        {
            this.server = server;
        }

        public override IProtocol CreateProtocol(BaseMeter meterParent)
        {
            return new DALRETEC.Atomic.Servers.Protocols.TcpDataNotificationProtocol(server, meterParent);
        }

        public override BaseMeter CreateMeter()
        {
            Core.HeadEndModels.Meter.MeterFactory m = new Core.HeadEndModels.Meter.MeterFactory();
            return m.createMeter(socket, "FID2");
        }
    }

    /// <summary>
    /// CreateMeter throws. The UDP dispatch loop builds each meter itself from the received
    /// datagram and calls only CreateProtocol.
    /// </summary>
    class UdpDataNotificationProtocolFactory : IProtocolFactory
    {
        public UdpDataNotificationProtocolFactory(DALRETEC.Atomic.Servers.Servers.IServer server)
        {
            this.server = server;
        }

        public override IProtocol CreateProtocol(BaseMeter meterParent)
        {
            return new DALRETEC.Atomic.Servers.Protocols.UdpDataNotificationProtocol(server, meterParent);
        }

        public override BaseMeter CreateMeter()
        {
            throw new NotImplementedException();
        }
    }
}
