// Stand-in start-up: hosts the master, logger and RF server stand-ins at the addresses of the service's App.config client endpoints.
using System;
using System.IO;
using System.ServiceModel;
using DALRETEC.Atomic.Common.LoggerService;
using DALRETEC.Atomic.Common.MasterService;
using DALRETEC.Atomic.Common.RfService;

namespace StandIns
{
    public static class Program
    {
        public const string MasterAddress = "http://127.0.0.1:8741/MasterService/";
        public const string LoggerAddress = "net.tcp://127.0.0.1:8880/LoggerService";
        public const string RfAddress = "http://127.0.0.1:8742/RfService/";

        public static void Main(string[] args)
        {
            if (args.Length > 2 && args[0] == "water-meter")
            {
                SolnevikWaterMeterStandIn.Run(args);
                return;
            }
            var settings = StandInSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "standins.json"));

            var largeHttp = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            largeHttp.ReaderQuotas.MaxArrayLength = int.MaxValue;
            largeHttp.ReaderQuotas.MaxStringContentLength = int.MaxValue;

            var masterStandIn = new MasterServiceStandIn(settings);
            var master = new ServiceHost(masterStandIn);
            master.AddServiceEndpoint(typeof(IMasterService), largeHttp, MasterAddress);
            var logger = new ServiceHost(new LoggerServiceStandIn());
            logger.AddServiceEndpoint(typeof(ILoggerService), new NetTcpBinding(SecurityMode.None), LoggerAddress);
            var rf = new ServiceHost(new RfServiceStandIn(masterStandIn));
            rf.AddServiceEndpoint(typeof(IHeadEndService), largeHttp, RfAddress);

            master.Open();
            logger.Open();
            rf.Open();
            settings.SolrifenDcu.Start(settings.HeInitializationValues.mqttServer, settings.HeInitializationValues.mqttServerPort).Wait();
            Log("stand-ins", "SOLRIFEN DCU " + settings.SolrifenDcu.Name + " on MQTT " + settings.HeInitializationValues.mqttServer + ":" + settings.HeInitializationValues.mqttServerPort);
            Log("stand-ins", "master " + MasterAddress + ", logger " + LoggerAddress + ", RF server " + RfAddress + " (Enter or Ctrl+C stops them)");

            // Without a console (started in the background) ReadLine returns at once; then wait until killed.
            if (Console.ReadLine() == null)
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);

            rf.Close();
            logger.Close();
            master.Close();
        }

        /// <summary>
        /// One line per call: time, stand-in, what it got.
        /// </summary>
        public static void Log(string who, string text)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + who + " " + text);
        }
    }
}
