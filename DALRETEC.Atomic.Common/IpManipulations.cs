/*
 * Resolves this machine's IPv4 addresses in a singleton whose constructor runs both lookups and
 * stores the results in FirstIpAddress and AllIpAddresses. The first address comes straight from
 * the DNS host entry. The full list is narrowed to the addresses named in the base address of the
 * WCF service found in the application config, unless that address binds every interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Configuration;

namespace DALRETEC.Atomic.Common
{
    public class IpManipulations
    {
        #region Properties
        /// <summary>
        /// Initialized together with the class, so a DNS or configuration failure in the
        /// constructor surfaces as a TypeInitializationException on first use of Instance.
        /// </summary>
        public static IpManipulations Instance = new IpManipulations();
        public string FirstIpAddress { get; set; }
        public List<string> AllIpAddresses { get; set; }
        #endregion



        #region Constructors
        private IpManipulations()
        {
            FirstIpAddress = GetLocalIpAddress();
            AllIpAddresses = GetAllLocalIpAddresses();

        }

        #endregion
        #region Functions

        /// <summary>
        /// Gets the local ip address.
        /// </summary>
        /// <returns>
        /// Gets local IP address.
        /// </returns>
        /// <exception cref="System.Exception">
        /// Local IP Address Not Found!
        /// </exception>
        public string GetLocalIpAddress()
        {
            IPHostEntry host;
            host = Dns.GetHostEntry(Dns.GetHostName());
            // Returns the first IPv4 entry in the order DNS lists them and overwrites
            // FirstIpAddress; a host with only IPv6 addresses reaches the exception below.
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    FirstIpAddress = ip.ToString();
                    return FirstIpAddress;
                }
            }
            throw new Exception("Local IP Address Not Found!");
        }

        /// <summary>
        /// Gets all local ip addresses.
        /// </summary>
        /// <returns>
        /// List Of local ipaddresses associated with this device based on appconfig.
        /// </returns>
        /// <exception cref="System.Exception">
        /// Appconfig Bad File.
        /// </exception>
        public List<string> GetAllLocalIpAddresses()
        {
            List<string> output = new List<string>();
            IPHostEntry host;
            host = Dns.GetHostEntry(Dns.GetHostName());
            var servicesSection = (ServicesSection)System.Configuration.ConfigurationManager.GetSection("system.serviceModel/services");
            ServiceElement masterService = null;

            // The loop does not stop at a match, so when several services fit the name pattern the
            // last one is used.
            foreach (ServiceElement item in servicesSection.Services)
            {
                if (item.Name.StartsWith("DALRETEC.Atomic.") && item.Name.EndsWith(".AtomicService"))
                {
                    masterService = item;
                }
            }
            if (masterService == null)
            {
                throw new Exception("Appconfig Bad File");
            }

            var hostBaseAddress = masterService.Host.BaseAddresses[0];
            bool foundANYAddress = hostBaseAddress.BaseAddress.Contains("0.0.0.0") || hostBaseAddress.BaseAddress.Contains("localhost");

            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    if (foundANYAddress)
                    {
                        output.Add(ip.ToString());
                    }
                    else
                    {
                        if (hostBaseAddress.BaseAddress.Contains(ip.ToString()))
                        {
                            output.Add(ip.ToString());
                        }
                    }
                }
            }
            AllIpAddresses = output;

            return AllIpAddresses;
        }
        #endregion
    }
}
