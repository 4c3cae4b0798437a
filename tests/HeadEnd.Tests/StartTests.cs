using System;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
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
    /// The start: the head-end's start chain against the master, and the service's WCF host answering a
    /// Task operation with its result.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void StartChainGetsValuesFromTheMasterAndReachesAllEnginesStarted()
        {
            var settings = StandInSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "standins.json"));
            var master = new MasterServiceStandIn(settings);
            var host = new ServiceHost(master);
            host.AddServiceEndpoint(typeof(IMasterService), new BasicHttpBinding(), StandIns.Program.MasterAddress);
            host.Open();
            try
            {
                Assert.True(HeadEndServer.Instance.initialize());

                Assert.IsType<AllEnginesStarted>(HeadEndServer.Instance.ServerState);
                Assert.NotEmpty(master.HeadEnds);   // the head-end registered itself
            }
            finally
            {
                host.Close();
            }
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
