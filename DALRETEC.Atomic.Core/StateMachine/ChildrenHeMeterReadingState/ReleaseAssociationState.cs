/*
 * Ends the meter conversation by releasing the association and dropping per-session connections,
 * then moves to the end state, leaving the lock when one is held. Meters flagged dontRelease keep
 * their association, and a null meter skips all work. Any exception in these steps is caught and
 * dropped, and the finally block still sets the next state. Async and sync versions follow the
 * same order.
 */
using Hes.Models.TransportLayers;
using System;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.StateMachine.HeMeterReadingsStateComponents;
using Hes.Models;
using DALRETEC.Atomic.RF;
using Contracts;
using Hes.Models.LockingStates;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.StateMachine.ChildrenHeMeterReadingState
{
    class ReleaseAssociationState : DlmsStateFoundMeter
    {
        public override string STATE_TAG
        {
            get { return "ReleaseAssociationState"; }
        }
        public ReleaseAssociationState(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent = null)
            :base(hemeterReadings,meterParent)
        { }

        protected override async Task stateProcessAsync()
        {
            try
            {

                if (meterParent != null)
                {
                    // dontRelease keeps the association open for later use, and
                    // CheckMeterStatusState relies on this to skip its status query.
                    if (!meterParent.dontRelease)
                    {
                        // RF meters are first marked through the RF service, then released with no
                        // invoke-id check and no disconnect. The return still runs the finally
                        // block, so nextState is set.
                        if (hemeterReadings.ameterReadings.Meter.getActiveConnectionInteface().ApplicationProtocol == ApplicationProtocol.RF)
                        {
                            IRfToHeServices serv = new RfToHeServices();
                            await serv.FinishReadProcessAsync(hemeterReadings.ameterReadings.Meter.Name); //>> mark Rf meter to not use it until it's ready 
                            await meterParent.ReleaseAssociationAsync();
                            return;
                        }
                       

                       // Release is sent only when the invoke-id manager reports it as safe. The
                       // TcpClient disconnect below runs either way.
                       if( meterParent.invokeIdManager.SafeToRelease())
                        {
                            await meterParent.ReleaseAssociationAsync();
                        }
                       
                        // TcpClient (per-session) connections are also disconnected after release.
                        if (meterParent.ConManager.getConnectionType() == IConnectionManager.ConnectionTypes.TcpClient)
                        {
                            meterParent.onDisconnect();

                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Set in finally so every path, including a caught exception or the RF early
                // return, ends in the end state or its lock-exit wrapper.
                nextState = createUnLockedOrOrdinaryState(new EndState(hemeterReadings,meterParent));
            }
        }

        /// <summary>
        /// Synchronous mirror of stateProcessAsync; keep both versions in step.
        /// </summary>
        protected override void stateProcess()
        {
            try
            {

                if (meterParent != null)
                {
                    if (!meterParent.dontRelease)
                    {
                        if (hemeterReadings.ameterReadings.Meter.getActiveConnectionInteface().ApplicationProtocol == ApplicationProtocol.RF)
                        {
                            IRfToHeServices serv = new RfToHeServices();
                            serv.FinishReadProcess(hemeterReadings.ameterReadings.Meter.Name); //>> mark Rf meter to not use it until it's ready 
                            meterParent.ReleaseAssociation();
                            return;
                        }


                        if (meterParent.invokeIdManager.SafeToRelease())
                        {
                            meterParent.ReleaseAssociation();
                        }

                        if (meterParent.ConManager.getConnectionType() == IConnectionManager.ConnectionTypes.TcpClient)
                        {
                            meterParent.onDisconnect();

                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                nextState = createUnLockedOrOrdinaryState(new EndState(hemeterReadings, meterParent));
            }
        }
        /// <summary>
        /// Wraps the end state in ExitLockedState when a locking class was stored on the state
        /// machine; otherwise returns it unchanged.
        /// </summary>
        private BaseState createUnLockedOrOrdinaryState(DlmsStateFoundMeter heState)
        {
            if (heState.hemeterReadings.lockingClass != null)
            {
                BaseState s = new ExitLockedState(heState, heState.meterParent, heState.hemeterReadings.lockingClass);
                return s;
            }
            return heState;



        }
    }
}
