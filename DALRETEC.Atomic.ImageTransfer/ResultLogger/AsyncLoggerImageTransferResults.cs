/*
 * Queues each progress result as an ImageTransferResultDetail on the shared list in
 * ClientsRequestManager, keyed by the parentGuid of the transfer input, rather than writing it
 * anywhere itself. Each entry wraps a single ProgressiveResult, and totallyFinished marks a
 * meter's final entry.
 */
using System;
using System.Collections.Generic;
using Contracts;
using Hes.Models;

namespace DALRETEC.Atomic.ImageTransfer.ResultLogger
{
        public class AsyncLoggerImageTransferResults : ILoggerImageTransferResults
        {
        private Guid parentGuid;
        public AsyncLoggerImageTransferResults(Guid parentGuid)
            {
            this.parentGuid = parentGuid;
        }
            public void log(Meter meter, ProgressiveResult progressiveResult, bool totallyFinished)
            {
                try {
                    var imageTransferResultDetail = new ImageTransferResultDetail
                    {
                        parentGuid = parentGuid,
                        meter = meter,
                        progressiveResults = new List<ProgressiveResult> { progressiveResult },
                        TotallyFinished = totallyFinished,
                    };
                    // Per-meter tasks log in parallel, so each add to the shared list is done
                    // under the manager's lock.
                    lock (ClientsRequestManager.Instance.lockImageTransferClientsManager)
                    {
                        ClientsRequestManager.Instance.readyimageTransferResultDetails.Add(imageTransferResultDetail);
                    }
                }
            catch (Exception)
                {
                    // The exception is rethrown unchanged to the step that logged.
                    throw;
                }
            }
        }
}
