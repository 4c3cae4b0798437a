/*
 * Runs one step of the head-end startup sequence. Each state does its work in process, and the
 * base process stores the state chosen by specifyNext in Next, which a driver then moves to.
 * Master up and down notifications only flip masterIsOutOfAccess, which subclasses read in
 * specifyNext.
 */
using System;
using DALRETEC.Atomic.BusinessLogic.HeadEndState.ServerStateChildren;

namespace DALRETEC.Atomic.BusinessLogic.HeadEndState
{
    /// <summary>
    /// represents the state of the BE server which is the Head of all devices in the Proc Unit
    /// </summary>
    public abstract class ServerState
    {
        public abstract ServerState specifyNext();
        public ServerState Next { get; set; }

        /// <summary>
        /// Subclasses do their own work first and call this last, so specifyNext sees any flag they
        /// just set.
        /// </summary>
        public virtual void process()
        {
            Next = specifyNext();
        }

        public bool masterIsOutOfAccess = false;
        public virtual void MasterServerUpNotifty()
        {
            masterIsOutOfAccess = false;
        }
        public virtual void MasterServerDownNotifty()
        {
            masterIsOutOfAccess = true;
        }

    }
    /// <summary>
    /// Wraps another state so no exception escapes. A failing specifyNext yields null, and a
    /// failing process leaves Next as it was.
    /// </summary>
    public class ServerStateSafeWrapper : ServerState
    {
        public ServerState serverState { get; set; }
        public ServerStateSafeWrapper(ServerState serverState){
            this.serverState = serverState;
        }

        public override ServerState specifyNext()
        {
            try
            {
                return serverState.specifyNext();
            }
            catch (Exception)
            {                
                return null;
            }
        }

        public override void process()
        {
            try
            {
                serverState.process();
                Next = serverState.Next;
            }
            catch (Exception ex)
            {
            }
        }


    }
}
