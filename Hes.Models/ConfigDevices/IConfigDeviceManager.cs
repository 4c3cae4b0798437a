/*
 * Base for device-configuration runners: deviceConfig does the work, and createConfigDeviceLogger
 * supplies the logger that records results into ConfigDeviceResultDetail.
 */
using Contracts;
using System.Threading.Tasks;

namespace Hes.Models.ConfigDevices
{
    public abstract class IConfigDeviceManager
    {

        public ConfigDeviceResultDetail ConfigDeviceResultDetail { get; set; }
        public IConfigDeviceLogger ConfigDeviceLogger { get; set; }

        public abstract Task deviceConfig();

        public abstract IConfigDeviceLogger createConfigDeviceLogger();
    }
}
