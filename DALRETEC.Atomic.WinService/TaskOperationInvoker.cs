using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.WinService
{
    /// <summary>
    /// Mono's dispatcher does not await Task-returning operations; it serializes the Task itself.
    /// This behaviour replies with the Task's result instead: it must be applied before Open().
    /// </summary>
    public class TaskOperationInvoker : IOperationBehavior, IOperationInvoker
    {
        private IOperationInvoker invoker;
        private bool hasResult;

        /// <summary>
        /// For each operation of the host's contracts whose method returns Task or Task&lt;T&gt;, sets the
        /// reply's return type to T (void for Task) and adds this behaviour.
        /// </summary>
        public static void ApplyTo(ServiceHost host)
        {
            foreach (var endpoint in host.Description.Endpoints)
            {
                foreach (var operation in endpoint.Contract.Operations)
                {
                    // OperationDescription.SyncMethod/TaskMethod throw NotImplementedException on Mono.
                    var method = endpoint.Contract.ContractType.GetMethod(operation.Name);
                    if (method == null || !typeof(Task).IsAssignableFrom(method.ReturnType) || operation.Behaviors.Find<TaskOperationInvoker>() != null)
                        continue;
                    var taskOperationInvoker = new TaskOperationInvoker { hasResult = method.ReturnType.IsGenericType };
                    operation.Messages[1].Body.ReturnValue.Type = taskOperationInvoker.hasResult ? method.ReturnType.GetGenericArguments()[0] : typeof(void);
                    operation.Behaviors.Add(taskOperationInvoker);
                }
            }
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            invoker = dispatchOperation.Invoker;
            dispatchOperation.Invoker = this;
        }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            var task = (Task)invoker.Invoke(instance, inputs, out outputs);
            task.GetAwaiter().GetResult();
            return hasResult ? task.GetType().GetProperty("Result").GetValue(task) : null;
        }

        public object[] AllocateInputs()
        {
            return invoker.AllocateInputs();
        }

        public bool IsSynchronous
        {
            get { return true; }
        }

        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
        {
            throw new NotSupportedException();
        }

        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
        {
            throw new NotSupportedException();
        }

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        public void Validate(OperationDescription operationDescription)
        {
        }
    }
}
