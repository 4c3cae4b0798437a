/*
 * Runs as a Windows service that hosts two WCF services, AtomicService and HeForRfService, and
 * ties the head-end listeners to the service lifetime. OnStart builds both hosts, adds throttling
 * defaults, applies TaskOperationInvoker, opens the hosts and then starts HeadEndServices
 * listening. OnStop kicks the listeners first, then closes and clears the hosts.
 */
using System;
using System.ServiceModel;
using System.ServiceProcess;

namespace DALRETEC.Atomic.WinService
{
    public class AtomicWindowService : ServiceBase
    {
        /// <summary>
        /// These hosts persist between OnStart and OnStop; null means not yet created or already
        /// stopped.
        /// </summary>
        public ServiceHost AtomicHost = null;
        public ServiceHost RfHost = null;

        public AtomicWindowService()
        {
            // This name must equal the ServiceName set in ProjectInstaller, or the service control
            // manager cannot match the installed service to this process.
            ServiceName = "HeadEndAtomicWindowsService";

        }
        public static void Main()
        {
            Run(new AtomicWindowService());

        }
        protected override void OnStart(string[] args)
        {
            try
            {
                // Any hosts left from an earlier start are closed before new ones are created, so
                // a repeated OnStart does not leave an open host behind.
                if (AtomicHost != null)
                {
                    AtomicHost.Close();
                }
                if (RfHost != null)
                {
                    RfHost.Close();
                }
                // Create ServiceHost.
                AtomicHost = new ServiceHost(typeof(AtomicService));
                RfHost = new ServiceHost(typeof(HeForRfService));
                var AtomicThrotle = AtomicHost.Description.Behaviors.Find<System.ServiceModel.Description.ServiceThrottlingBehavior>();
                // A throttling behavior from configuration is kept as it is. These limits are
                // added only when none was configured: 2000 concurrent calls and sessions, with
                // instances effectively unlimited, which matters under PerCall because every call
                // creates an instance.
                if (AtomicThrotle == null)
                {
                    AtomicThrotle = new System.ServiceModel.Description.ServiceThrottlingBehavior();
                    AtomicThrotle.MaxConcurrentCalls = 2000;
                    AtomicThrotle.MaxConcurrentSessions = 2000;
                    AtomicThrotle.MaxConcurrentInstances = Int32.MaxValue;
                    AtomicHost.Description.Behaviors.Add(AtomicThrotle);
                }

                var RfThrotle = RfHost.Description.Behaviors.Find<System.ServiceModel.Description.ServiceThrottlingBehavior>();
                if (RfThrotle == null)
                {
                    RfThrotle = new System.ServiceModel.Description.ServiceThrottlingBehavior();
                    RfThrotle.MaxConcurrentCalls = 2000;
                    RfThrotle.MaxConcurrentSessions = 2000;
                    RfThrotle.MaxConcurrentInstances = Int32.MaxValue;
                    RfHost.Description.Behaviors.Add(RfThrotle);
                }


                // Open ServiceHost.

                TaskOperationInvoker.ApplyTo(AtomicHost);
                TaskOperationInvoker.ApplyTo(RfHost);

                // Behaviors must be in place before Open, since WCF reads the description when the
                // host opens. StartListen runs only after both hosts opened, so if either Open
                // throws it is never reached.
                AtomicHost.Open();
                RfHost.Open();
                BusinessLogic.Services.HeadEndServices.StartListen();
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown, so a failure here makes the service
                // start fail.
                Common.Logger.SpecialFolderLogger.Instance.logException("Starting The Service", ex, "He", "HeadEndServiceLog.txt");
                throw ex;
            }
        }

        protected override void OnStop()
        {
            // The listeners are kicked before the hosts close.
            BusinessLogic.Services.HeadEndServices.KickListeners();
            if (AtomicHost != null)
            {
                AtomicHost.Close();
                AtomicHost = null;
            }
            if (RfHost != null)
            {
                RfHost.Close();
                RfHost = null;
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (AtomicHost != null)
            {
                if (AtomicHost.State != CommunicationState.Closed)
                    AtomicHost.Close();
                base.Dispose(disposing);
            }
            if (RfHost != null)
            {
                if (RfHost.State != CommunicationState.Closed)
                    RfHost.Close();
                base.Dispose(disposing);
            }
        }
    }
}
