// Stand-in for the logger service (ILoggerService, net.tcp :8880): accepts the meter hex logs, counts and prints them.
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using DALRETEC.Atomic.Common.LoggerService;

namespace StandIns
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class LoggerServiceStandIn : ILoggerService
    {
        private readonly object sync = new object();

        public List<MeterHex> MeterHexes { get; } = new List<MeterHex>();

        public void LogMeterHex(List<MeterHex> meterHexes)
        {
            int count;
            lock (sync)
            {
                MeterHexes.AddRange(meterHexes);
                count = MeterHexes.Count;
            }
            foreach (var meterHex in meterHexes)
            {
                Program.Log("logger", meterHex.DateTime.ToString("s") + " " + meterHex.CosemLogicalDeviceName + " " + meterHex.MeterIpAddress + (meterHex.ClientToServer ? " HE->meter " : " meter->HE ") + meterHex.ApduType + " " + meterHex.Hex);
            }
            Program.Log("logger", "LogMeterHex " + meterHexes.Count + " (total " + count + ")");
        }

        // Shares LogMeterHex's Action, so the dispatcher calls LogMeterHex.
        public Task LogMeterHexAsync(List<MeterHex> meterHexes)
        {
            LogMeterHex(meterHexes);
            return Task.CompletedTask;
        }
    }
}
