/*
 * Wraps a LoggerServiceClient whose endpoint is redirected to a logger service on a given host;
 * Open passes failures on, while Close and Dispose swallow them.
 */
using DALRETEC.Atomic.Common.LoggerService;
using System;
using System.ServiceModel;
using System.ServiceModel.Security;
using DALRETEC.Atomic.Common.Logger;

namespace DALRETEC.Atomic.Common.ServiceClients
{
    public class LoggerServices : IDisposable
    {
        public LoggerServiceClient loggerService { get; set; }

        public LoggerServices(string ip)
        {
            // Set the URI address.
            var address = new EndpointAddress(new Uri("net.tcp://" + ip + ":8880/LoggerService"), EndpointIdentity.CreateDnsIdentity(ip));
            loggerService = new LoggerServiceClient();
            loggerService.Endpoint.Address = address;
        }
        public void Open()
        {
            try
            {
                loggerService.Open();
            }
            catch (Exception)
            {
                throw;
            }
        }
        public void Dispose()
        {
            try
            {
                Close();
                // Once nulled, the client cannot be opened again; a new LoggerServices instance is
                // needed.
                this.loggerService = null;
            }
            catch (Exception) { }
        }
        public void Close()
        {
            try
            {
                loggerService.Close();
            }
            catch (Exception) { }
        }
    }
}
