/*
 * Contract for pushing a list of state machines, in both asynchronous and blocking forms.
 */
using Hes.Models;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.Phases
{
    public interface IPushingMechanism
    {
        Task PushAsync(List<BaseStateMachine> stateMachines);
        void Push(List<BaseStateMachine> stateMachines);
    }
}
