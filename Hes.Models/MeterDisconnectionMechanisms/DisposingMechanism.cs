/*
 * Disconnection handler that treats a disconnect, a timeout and a wrapper problem the same way.
 * Each one hands the meter to ConnectedMeters.DisposeAndremoveTheDiconnectedMeter and stores
 * whatever that call returns back into meter.
 */
namespace Hes.Models.MeterDisconnectionMechanisms
{
    public class DisposingMechanism : IDisconnectionMechanism
    {
        public BaseMeter meter { get; set; }
        public DisposingMechanism(BaseMeter meter)
        {
            this.meter = meter;
        }
        public void onDisconnect()
        {
            meter = ConnectedMeters.DisposeAndremoveTheDiconnectedMeter(meter);
        }

        public void onTimeOut()
        {
            meter = ConnectedMeters.DisposeAndremoveTheDiconnectedMeter(meter);

        }

        public void onWrapperProblem()
        {
            meter = ConnectedMeters.DisposeAndremoveTheDiconnectedMeter(meter);
        }
        

    }
}
