/*
 * Receives device registrations and pushed data and forwards them to HeForRfServices, and lists
 * connected meters through HeadEndServices. Only ListOfConnectedMeters takes a password;
 * registeration and pushData accept calls without one.
 */
using DALRETEC.Atomic.BusinessLogic.Services;
using DALRETEC.Atomic.Common.ServiceContracts;
using System;
using System.ServiceModel;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.WinService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class HeForRfService : IHeForRfService
    {
        public async Task registeration(string LogicalDeviceName, DateTime datetime)
        {
            try
            {
                await HeForRfServices.registeration(LogicalDeviceName, datetime);
            }
            catch (Exception e)
            {
                // A bare throw rethrows with the original stack, so the fault reaches the caller
                // unchanged.
                throw;
            }
        }

        public async Task pushData(string data, string LogicalDeviceName, DateTime RfServerReceivedDateTime)
        {
            try
            {
                await HeForRfServices.pushData(data, LogicalDeviceName, RfServerReceivedDateTime);
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public string[] ListOfConnectedMeters(string headEndIp, string pass)
        {
            // A bad password returns null, and exceptions are not caught here.
            if (!Authenticated(pass)) return null;
            return HeadEndServices.ListOfConnectedMeters(headEndIp);
        }
        private bool Authenticated(string pass)
        {
            if (pass != "<authentication-password>")
            {
                return false;
            }
            return true;
        }
    }
}
