/*
 * Provides two ways to run a batch of state machines. Each way has a blocking form and an
 * awaitable form. Every form steps a machine until its state becomes null, so termination depends
 * on the machine eventually setting state to null. An exception in one machine is logged and does
 * not stop the others. The parallel async form feeds machines through a dataflow ActionBlock with
 * bounded concurrency. The parallel blocking form uses Parallel.ForEach, and the sequential forms
 * run machines one after another in list order.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Core.StateMachine;
using Hes.Models;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace DALRETEC.Atomic.Core.Phases.PushingMechanisms
{
    public class ParallelPushing : IPushingMechanism
    {


       
        public async Task PushAsync(List<BaseStateMachine> stateMachines)
        {
           
            try
            {
                var sb = new System.Text.StringBuilder(string.Format("ParallelPushing Start"));
                var dfl = new DebugFileLogger();
                dfl.logFilePath = "TPL Start";
                dfl.writeEntry(sb.ToString());

                // Each machine runs to completion inside its own item. Its failure is logged here
                // and never faults the block, so the other machines keep running.
                Func<BaseStateMachine, Task> action = async (stateMachine) =>
                {

                    try
                    {
                        while (stateMachine.state != null)
                        {
                            await stateMachine.processAsync();
                        }
                      


                    }
                    catch (Exception ex)
                    {
                        SpecialFolderLogger.Instance.logException("ParallelPushRequests", ex, "He", "HeadEndServiceLog.txt");
                    }

                };


                // Concurrency is the configured factor times the processor count, for example 2 ×
                // 8 = 16 machines at once. The product must be at least 1, or the options setter
                // throws, and the outer catch logs and rethrows it. EnsureOrdered false lets
                // finished items leave in any order.
                var workerBlock = new ActionBlock<BaseStateMachine>(
                      action,
                      new ExecutionDataflowBlockOptions
                      {
                          MaxDegreeOfParallelism = ConfigurableConsts.MaxDegreeOfParallelism * Environment.ProcessorCount,
                          EnsureOrdered = false
                      });

                var count = stateMachines.Count;
                for (int i = 0; i < count; i++)
                {

                    // Post returns false if the block refuses the item. That aborts the method
                    // through the outer catch, even though some machines may already be running.
                    var postRes = workerBlock.Post(stateMachines[i]);
                    if (!postRes)
                    {
                        throw new Exception("nashod post she + debugsb = " + stateMachines[i].debugSb?.ToString());
                    }
                }
                // Complete stops new posts. The block's Completion is awaited, so this
                // method returns after the machines finish.
                workerBlock.Complete();
                await workerBlock.Completion;
            }
            catch (Exception ex)
            {
                // The message is written to the "TPL Error" debug log, and the exception is
                // rethrown to the caller.
                var sb = new System.Text.StringBuilder(string.Format(ex.Message));
                var dfl = new DebugFileLogger();
                dfl.logFilePath = "TPL Error";
                dfl.writeEntry(sb.ToString());

                throw;
            }
        }
        /// <summary>
        /// Blocks until every machine finishes. Parallel.ForEach chooses the concurrency itself
        /// rather than using the configured factor.
        /// </summary>
        public void Push(List<BaseStateMachine> stateMachines)
        {

            System.Threading.Tasks.Parallel.ForEach(stateMachines, stateMachine =>
            {
                try
                {

                        while (stateMachine.state != null)
                        {
                            stateMachine.process();
                        }
                      
                   

                }
                catch (Exception ex)
                {
                    SpecialFolderLogger.Instance.logException("ParallelPushRequests", ex, "He", "HeadEndServiceLog.txt");
                }
            });
        }
    }

    public class SequentialPushing : IPushingMechanism
    {


        
        
        /// <summary>
        /// Awaits each machine fully before starting the next, in list order. A failure is logged
        /// and the loop moves on.
        /// </summary>
        public async Task PushAsync(List<BaseStateMachine> stateMachines)
        {
            foreach (var stateMachine in stateMachines)
            {
                try
                {
                    while (stateMachine.state != null)
                    {
                        await stateMachine.processAsync();
                    }


                }
                catch (Exception ex)
                {

                    SpecialFolderLogger.Instance.logException("SequentialPushRequests", ex, "He", "HeadEndServiceLog.txt");
                }
            }
        }


     /// <summary>
     /// Same order and error handling as PushAsync, but processing runs synchronously on the
     /// calling thread.
     /// </summary>
     public void Push(List<BaseStateMachine> stateMachines)
        {
            foreach (var stateMachine in stateMachines)
            {
                try
                {

                        while (stateMachine.state != null)
                        {
                            stateMachine.process();
                        }
                       

                }
                catch (Exception ex)
                {

                    SpecialFolderLogger.Instance.logException("SequentialPushRequests", ex, "He", "HeadEndServiceLog.txt");
                }
            }
        }




    }

}
