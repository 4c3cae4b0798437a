/*
 * Callbacks for the three ways a meter connection can end.
 */
namespace Hes.Models.MeterDisconnectionMechanisms
{
    public interface IDisconnectionMechanism
    {
        void onDisconnect();
        void onTimeOut();
        void onWrapperProblem();
    }
}
