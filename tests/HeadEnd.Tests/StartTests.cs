using System;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using DALRETEC.Atomic.Common;
using Hes.Models;
using System.Xml.Linq;
using DALRETEC.Atomic.BusinessLogic.HeadEndState.ServerStateChildren;
using DALRETEC.Atomic.BusinessLogic.Server;
using DALRETEC.Atomic.Common.MasterService;
using DALRETEC.Atomic.WinService;
using StandIns;
using Xunit;

namespace HeadEnd.Tests
{
    /// <summary>
    /// The master stand-in hosted in-process and the head-end started against it, as the service
    /// starts it: listeners open on the App.config and Consts ports. One for all the tests that need it,
    /// started by the first collection that asks for it and kept for the whole run: the socket polling
    /// test has a collection of its own, so that the poller's first wait passes while the others run.
    /// </summary>
    public class RunningHeadEnd
    {
        public const string Collection = "Running head-end";
        public const string PollingCollection = "Socket polling";
        static readonly object starting = new object();
        static MasterServiceStandIn master;
        static bool started;
        public MasterServiceStandIn Master => master;
        public bool Started => started;

        public RunningHeadEnd()
        {
            lock (starting)
            {
                if (master != null)
                    return;
                var settings = StandInSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "standins.json"));
                master = new MasterServiceStandIn(settings);
                var host = new ServiceHost(master);
                host.AddServiceEndpoint(typeof(IMasterService), new BasicHttpBinding(), StandIns.Program.MasterAddress);
                host.Open();
                started = HeadEndServer.Instance.initialize();
            }
        }

        public const string Pass = "<authentication-password>";
        public static readonly IPEndPoint DlmsListener = new IPEndPoint(System.Net.IPAddress.Loopback, new Consts().getHeadEndListenDLMSPorts()[0]);
        public static readonly IPEndPoint HdlcListener = new IPEndPoint(System.Net.IPAddress.Loopback, (int)Consts.HeadEndListenHDLCPorts.PortAfzarAzma);

        public static T WaitFor<T>(Func<T> found, int tries = 300) where T : class
        {
            for (int i = 0; i < tries; i++)
            {
                var result = found();
                if (result != null)
                    return result;
                Thread.Sleep(100);
            }
            return null;
        }

        /// <summary>
        /// Connects the meter (to the DLMS listener or the given port, or over HDLC to the HDLC one) and
        /// waits until the head-end holds it, or the named meter behind it, with the keys the master gave.
        /// </summary>
        public static BaseMeter Connected(DlmsMeterStandIn meter, int port = 0, string name = null, bool hdlc = false)
        {
            if (hdlc)
                meter.ConnectHdlc(HdlcListener);
            else
                meter.Connect(port == 0 ? DlmsListener : new IPEndPoint(System.Net.IPAddress.Loopback, port));
            return WaitFor(() =>
            {
                var held = ConnectedMeters.getByName(name ?? meter.Name);
                return held != null && held.meterInfo.informationSetForMeter ? held : null;
            });
        }

        /// <summary>
        /// Runs the job against a connected meter, with the settings as shipped.
        /// </summary>
        public static async Task WithMeter(string name, Func<DlmsMeterStandIn, Task> job, bool hdlc = false)
        {
            using (var meter = new DlmsMeterStandIn(name))
            {
                Assert.NotNull(Connected(meter, hdlc: hdlc));
                await job(meter);
            }
        }
    }

    [CollectionDefinition(RunningHeadEnd.Collection)]
    public class RunningHeadEndCollection : ICollectionFixture<RunningHeadEnd>
    {
    }

    [CollectionDefinition(RunningHeadEnd.PollingCollection)]
    public class SocketPollingCollection : ICollectionFixture<RunningHeadEnd>
    {
    }

    /// <summary>
    /// The start: the head-end's start chain against the master, and the service's WCF host answering a
    /// Task operation with its result.
    /// </summary>
    [Collection(RunningHeadEnd.Collection)]
    public class StartTests
    {
        readonly RunningHeadEnd headEnd;

        public StartTests(RunningHeadEnd headEnd)
        {
            this.headEnd = headEnd;
        }

        [Fact]
        public void StartChainGetsValuesFromTheMasterAndReachesAllEnginesStarted()
        {
            Assert.True(headEnd.Started);
            Assert.IsType<AllEnginesStarted>(HeadEndServer.Instance.ServerState);
            Assert.NotEmpty(headEnd.Master.HeadEnds);   // the head-end registered itself
        }

        static XElement Call(string operation, string body)
        {
            var envelope = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" +
                           "<" + operation + " xmlns=\"http://tempuri.org/\">" + body + "</" + operation + "></s:Body></s:Envelope>";
            using (var client = new WebClient())
            {
                client.Headers["Content-Type"] = "text/xml; charset=utf-8";
                client.Headers["SOAPAction"] = "\"http://tempuri.org/ISecureAtomicService/" + operation + "\"";
                var reply = XDocument.Parse(client.UploadString("http://localhost:8733/AtomicService/", envelope));
                return reply.Descendants().First(e => e.Name.LocalName == operation + "Result");
            }
        }

        static void WithServiceHost(Action calls)
        {
            var host = new ServiceHost(typeof(AtomicService));
            TaskOperationInvoker.ApplyTo(host);
            host.Open();
            try
            {
                calls();
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void TaskOperationAnswersWithItsResult()
        {
            WithServiceHost(() =>
            {
                var result = Call("GetMetersReadings", "<inputParam/><pass>&lt;authentication-password&gt;</pass>");
                // the head-end's own answer to a request without meters, not a serialized Task
                Assert.Equal("SingleError", result.Elements().Single(e => e.Name.LocalName == "ResponseType").Value);
            });
        }

        [Fact]
        public void ThreadCountAnswersOnlyTheRightPass()
        {
            WithServiceHost(() =>
            {
                Assert.True(int.Parse(Call("HeadEndNumberOfThreads", "<pass>&lt;authentication-password&gt;</pass>").Value) > 0);
                Assert.Equal("-1", Call("HeadEndNumberOfThreads", "<pass>wrong</pass>").Value);
            });
        }
    }
}
