/*
 * Base for connect/disconnect operations, holding the result detail and the logger that
 * MeterConnectDisconnect uses to report its outcome.
 */
using Contracts;
using System.Threading.Tasks;

namespace Hes.Models.ConnectDisconnect
{
    public abstract class IMeterConnectDisconnectManager
    {

        public ConnectDisconnectResultDetail connectDisconnectResultDetail { get; set; }
        public IConnectDisconnectLogger ConnectDisconnectLogger { get; set; }

        public abstract Task MeterConnectDisconnect();
    }
}
