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
    /// starts it: listeners open on the App.config and Consts ports. One for all the tests that need it.
    /// </summary>
    public class RunningHeadEnd : IDisposable
    {
        public const string Collection = "Running head-end";
        readonly ServiceHost host;
        public readonly MasterServiceStandIn Master;
        public readonly bool Started;

        public RunningHeadEnd()
        {
            var settings = StandInSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "standins.json"));
            Master = new MasterServiceStandIn(settings);
            host = new ServiceHost(Master);
            host.AddServiceEndpoint(typeof(IMasterService), new BasicHttpBinding(), StandIns.Program.MasterAddress);
            host.Open();
            Started = HeadEndServer.Instance.initialize();
        }

        public void Dispose()
        {
            host.Close();
        }

        public const string Pass = "<authentication-password>";
        public static readonly IPEndPoint DlmsListener = new IPEndPoint(System.Net.IPAddress.Loopback, new Consts().getHeadEndListenDLMSPorts()[0]);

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
        /// Connects the meter (to the DLMS listener or the given port) and waits until the head-end holds it,
        /// or the named meter behind it, with the keys the master gave.
        /// </summary>
        public static BaseMeter Connected(DlmsMeterStandIn meter, int port = 0, string name = null)
        {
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
        public static async Task WithMeter(string name, Func<DlmsMeterStandIn, Task> job)
        {
            using (var meter = new DlmsMeterStandIn(name))
            {
                Assert.NotNull(Connected(meter));
                await job(meter);
            }
        }
    }

    [CollectionDefinition(RunningHeadEnd.Collection)]
    public class RunningHeadEndCollection : ICollectionFixture<RunningHeadEnd>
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
