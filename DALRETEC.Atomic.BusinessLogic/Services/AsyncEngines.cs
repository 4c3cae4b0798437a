/*
 * Periodically drains several ready-result queues held by the ClientsRequestManager singleton and
 * sends each batch upstream, either through the shared MasterServices proxy or, for head-end basic
 * readings, through a RabbitMQ sender. StartAsyncEngines opens the proxy and arms a one-shot
 * timer. The timer's handler runs the senders in a fixed order and re-arms the timer when it
 * finishes, so passes never overlap. TriggerAsyncSendReadyResponses instead runs passes in an
 * endless loop on the calling thread. Most senders follow one protocol: return on an empty queue,
 * copy it, flag each copied item as sent, deliver the batch if the proxy is not Faulted, then
 * remove the flagged items under that queue's lock. A Faulted proxy is reopened instead, and the
 * items stay queued for the next pass.
 */
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Common.MasterService;
using DALRETEC.Atomic.Common.ServiceClients;
using Contracts;
using Hes.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Timers;
using RabbitMq.Sender;

namespace DALRETEC.Atomic.BusinessLogic.Services
{
    /// <summary>
    /// All members are static, so the proxy and the timer are shared by the whole process and by
    /// every pass.
    /// </summary>
    public class AsyncEngines
    {

        /// <summary>
        /// One proxy to the master service, reused by every sender. Senders check its State before
        /// calling it and call OpenNew to replace the channel when it is Faulted.
        /// </summary>
        public static MasterServices service = new MasterServices();
        /// <summary>
        /// Set by InitialTimer. SendResponses stops and restarts the timer through this field, so
        /// each pass affects whichever timer was stored last.
        /// </summary>
        public static System.Timers.Timer timer;

        /// <summary>
        /// Drops every head-end state machine whose asyncSentFlag is set. The catch rethrows
        /// unchanged, so any exception still reaches the caller.
        /// </summary>
        private static void removeCompletedAsyncHeadEndBasicRequests()
        {
            try
            {
                ClientsRequestManager.Instance.readyBaseStateMachines.RemoveAll(AmeterReadings => AmeterReadings.asyncSentFlag);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Starts the asynchronous engines.
        /// </summary>
        public static void StartAsyncEngines()
        {
            // The channel is opened before the timer is armed, so it is open before the first pass
            // reads its State.
            service.OpenNew();
            // AsyncResponseTimeSpan is used directly as the timer interval, which
            // System.Timers.Timer takes in milliseconds. For example, 5000 gives the first pass
            // five seconds after startup.
            InitialTimer(ConfigurableConsts.AsyncResponseTimeSpan);
        }

        public static void InitialTimer(int interval)
        {
            // Builds a new timer on each call and stores it in the static field.
            timer = new System.Timers.Timer();
            // Elapsed is raised on a thread-pool thread, so the senders run off the caller's
            // thread.
            timer.Elapsed += (sender, e) => SendResponses(sender, e);
            timer.Interval = interval;
            // With AutoReset false, Elapsed fires once per Start. SendResponses restarts the
            // timer, so the next pass is scheduled only after the current one ends.
            timer.AutoReset = false;
            timer.Start();
        }

        /// <summary>
        /// Sends the responses.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ElapsedEventArgs"/> instance containing the event data.</param>
        private static void SendResponses(object sender, ElapsedEventArgs e)
        {
            // Keeps the timer idle for the whole pass, and the finally block restarts it. The gap
            // between two pass starts is therefore the interval plus the time the pass took.
            timer.Stop();
            DebugFileLogger logger = new DebugFileLogger();
            try
            {
                logger.logFilePath = "Loop ";
                // The Start and End entries bracket the pass, so its duration can be read from the
                // log.
                logger.writeEntry("Start " + DateTime.Now);

                // The senders run in this order on every pass. Each one catches the errors raised
                // in its own body, so a failure in one still lets the later ones run. This outer
                // catch mostly sees failures outside those bodies, such as logging in their
                // finally blocks.
                SendTariffClientsReadyResponses();
                SendImageTransferClientsReadyResponses();
                SendKeyTransferClientsReadyResponses();
                SendConnnectDisconnectClientsReadyResponses();
                SendCompletedAsyncHeadEndBasicRequests();
                SendHeAsyncHexes();
                SendFullErrors();
              
                logger.writeEntry("End " + DateTime.Now);
            }
            catch (Exception ex)
            {
                // Collects the messages of up to two nested inner exceptions and uses empty text
                // where a level is missing. For example, outer message A and inner B with nothing
                // deeper give " Exception in AsyncEngine A---B---".
                string exceptionMessage = ex.InnerException == null ? string.Empty : ex.InnerException.Message;
                string inerinererexceptionMessage = ex.InnerException == null ? string.Empty : ex.InnerException.InnerException == null ? string.Empty : ex.InnerException.InnerException.Message;
                string strErrorMessage = String.Format($" Exception in AsyncEngine " + ex.Message + $"---" + exceptionMessage + $"---" + inerinererexceptionMessage);


                // A separate logger under the AsyncEngine label keeps failures apart from the Loop
                // start and end entries.
                DebugFileLogger exceptionLogger = new DebugFileLogger();
                exceptionLogger.logFilePath = "AsyncEngine";
                exceptionLogger.writeEntry(strErrorMessage);
            }
            finally
            {
                // Restarting in finally schedules the next pass even after an exception; without
                // it the engine would stop after the first failure.
                timer.Start();
                logger.writeEntry("End2 " + DateTime.Now);
            }
        }

        /// <summary>
        /// Never returns. It runs passes forever on the calling thread, so it must be called on a
        /// thread that can be dedicated to it.
        /// </summary>
        public static void TriggerAsyncSendReadyResponses()
        {
            // Both loggers are created once and reused on every iteration.
            DebugFileLogger logger = new DebugFileLogger();

            DebugFileLogger exceptionLogger = new DebugFileLogger();
            while (true)
            {
                try
                {
                    // The sleep comes first, so the first pass starts one interval after the call.
                    // Because a failed iteration also loops back here, retries after an exception
                    // are spaced by the same interval.
                    Thread.Sleep(ConfigurableConsts.AsyncResponseTimeSpan);

                    logger.logFilePath = "Loop ";
                    logger.writeEntry("Start " + DateTime.Now);

                    SendTariffClientsReadyResponses();
                    SendImageTransferClientsReadyResponses();
                    SendKeyTransferClientsReadyResponses();
                    SendConnnectDisconnectClientsReadyResponses();
                    SendHeAsyncHexes();
                    SendFullErrors();
                    logger.writeEntry("End " + DateTime.Now);
                }

                catch (Exception ex)
                {
                    string exceptionMessage = ex.InnerException == null ? string.Empty : ex.InnerException.Message;
                    string inerinererexceptionMessage = ex.InnerException == null ? string.Empty : ex.InnerException.InnerException == null ? string.Empty : ex.InnerException.InnerException.Message;
                    string strErrorMessage = String.Format($" Exception in AsyncEngine " + ex.Message + $"---" + exceptionMessage + $"---" + inerinererexceptionMessage);




                    exceptionLogger.logFilePath = "AsyncEngine";
                    exceptionLogger.writeEntry(strErrorMessage);

                    // Any exception that escapes the senders leads to a reopened channel before
                    // the next iteration.
                    service.OpenNew();

                }
                finally
                {
                    logger.writeEntry("End2 " + DateTime.Now);
                }
            }


        }

        /// <summary>
        /// Sends queued ReadingQuality errors through asyncPartialResponseErrors. The inner catch
        /// logs send failures to the shared DebugFileLogger instance. The outer empty catch
        /// swallows anything else, such as a failure while writing the Start entry.
        /// </summary>
        private static void SendFullErrors()
        {
            DebugFileLogger logger = new DebugFileLogger();
            try
            {
                try
                {

                    logger.logFilePath = "SendFullErrors ";
                    logger.writeEntry("Start " + DateTime.Now);

                    // Returning here still runs the finally block, so an empty pass logs Start
                    // followed by End.
                    if (ClientsRequestManager.Instance.readyErrors.Count() == 0)
                        return;

                    try
                    {

                        var ready = new List<ReadingQuality>();

                        // The loop walks a copy, so the queue itself is not enumerated while items
                        // are flagged. Items added after the copy is taken are not in this batch.
                        foreach (var element in ClientsRequestManager.Instance.readyErrors.ToList())
                        {
                            // The flag marks exactly this batch. The later RemoveAll therefore
                            // drops these items and keeps later arrivals whose flag is unset.
                            element.asyncSentFlag = true;
                            ready.Add(element);
                        }
                        // On a Faulted channel the batch is not sent. The items stay queued with
                        // their flag already set and go out in the next pass's batch after
                        // OpenNew.
                        if (service.MasterService.State != CommunicationState.Faulted)
                        {
                            service.MasterService.asyncPartialResponseErrors(ready);
                            // Removal happens only after the call returns. If
                            // asyncPartialResponseErrors throws, the items remain in the queue and
                            // the next pass sends them again.
                            lock (ClientsRequestManager.Instance.lockreadyErrors)
                            {
                                ClientsRequestManager.Instance.readyErrors.RemoveAll(r => r.asyncSentFlag);

                            }
                        }
                        else
                        {
                            service.OpenNew();
                        }

                    }
                    catch (Exception e)
                    {
                        DebugFileLogger.instance.writeEntry("Exception in Async Send Engine SendReadyErrors --Exception Message: " + e.Message + " --Stack Trace: " + e.StackTrace);
                    }

                }
                catch (Exception)
                {
                }
            }
            finally
            {
                logger.writeEntry("End " + DateTime.Now);

                logger.writeEntry("End " + DateTime.Now);
            }

        }


        /// <summary>
        /// Sends the he asynchronous hexes.
        /// </summary>
        private static void SendHeAsyncHexes()
        {
            DebugFileLogger logger = new DebugFileLogger();
            try
            {
                try
                {

                    logger.logFilePath = "SendHeAsyncHexes ";
                    logger.writeEntry("Start " + DateTime.Now);



                    // An empty queue returns before any proxy access. An idle pass therefore never
                    // reopens a Faulted channel from here.
                    if (ClientsRequestManager.Instance.readyHeAsyncHexes.Count() == 0)
                        return;

                    try
                    {

                        var ready = new List<HeadEndHexOutput>();

                        foreach (var element in ClientsRequestManager.Instance.readyHeAsyncHexes.ToList())
                        {
                            element.asyncSentFlag = true;
                            ready.Add(element);
                        }
                        if (service.MasterService.State != CommunicationState.Faulted)
                        {
                            service.MasterService.HeadEndHexResponse(ready);
                            // Only flagged items are removed under lockHeAsyncHexes, so hexes
                            // queued while HeadEndHexResponse was running survive for the next
                            // pass.
                            lock (ClientsRequestManager.Instance.lockHeAsyncHexes)
                            {
                                ClientsRequestManager.Instance.readyHeAsyncHexes.RemoveAll(r => r.asyncSentFlag);

                            }
                        }
                        else
                        {
                            service.OpenNew();
                        }

                    }
                    catch (Exception e)
                    {
                        DebugFileLogger.instance.writeEntry("Exception in Async Send Engine SendHeAsyncHexes --Exception Message: " + e.Message + " --Stack Trace: " + e.StackTrace);
                    }

                }
                catch (Exception)
                {
                }
            }
            finally
            {
                logger.writeEntry("End " + DateTime.Now);
            }
        }

        /// <summary>
        /// Sends the completed asynchronous head end basic requests.
        /// </summary>
        private static void SendCompletedAsyncHeadEndBasicRequests()
        {
            DebugFileLogger logger = new DebugFileLogger();
            try
            {
                try
                {
                    logger.logFilePath = "SendCompletedAsyncHeadEndBasicRequests ";
                    logger.writeEntry("Start " + DateTime.Now);

                    if (ClientsRequestManager.Instance.readyBaseStateMachines.Count() == 0)
                        return;
                    try
                    {
                        var readingListViewModels = new List<Reading>();
                        System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
                        stopwatch.Start();
                        var ready = new List<BaseStateMachine>();
                        // The copy is taken under lockHeadEndBasicClientsManager, the same lock
                        // used for the removal below.
                        lock (ClientsRequestManager.Instance.lockHeadEndBasicClientsManager)
                        {
                            ready = ClientsRequestManager.Instance.readyBaseStateMachines.ToList();

                        }
                        stopwatch.Stop();
                        // Each state machine contributes the readings returned by
                        // prepareToSendToMaster, and all of them go into one list. For example,
                        // two machines yielding 3 and 2 readings produce a single message of 5.
                        foreach (var AmeterReadings in ready)
                        {
                            readingListViewModels.AddRange(AmeterReadings.prepareToSendToMaster());
                        }

                        // Each ReadingId is joined directly to the current time with no separator,
                        // so id 42 appears as 42 followed by the timestamp text. The matching
                        // after rabbit entry lets a reading be traced across the send.
                        var beforeRabbitEntry = new System.Text.StringBuilder();
                        foreach (var reading in readingListViewModels)
                        {
                            beforeRabbitEntry.AppendLine(reading.ReadingId.ToString() + DateTime.Now);
                        }

                        new DebugFileLogger()
                        {
                            logFilePath="Before rabbit"
                        }.writeEntry(beforeRabbitEntry.ToString());

                        // Picks the first sender registered under ASYNC_BASIC_RESPONSES and blocks
                        // on Wait until the send completes. A failed send surfaces as
                        // AggregateException, whose inner messages the catch below unwraps.
                        RabbitSender.Senders["ASYNC_BASIC_RESPONSES"][0].Send(readingListViewModels).Wait();

                        var afterRabbitEntry = new System.Text.StringBuilder();
                        foreach (var reading in readingListViewModels)
                        {
                            afterRabbitEntry.AppendLine(reading.ReadingId.ToString() + DateTime.Now);
                        }

                        new DebugFileLogger()
                        {
                            logFilePath = "after rabbit"
                        }.writeEntry(afterRabbitEntry.ToString());

                        // Removal depends on asyncSentFlag having been set outside this method.
                        // Machines without the flag stay queued and are included again in the next
                        // pass.
                        lock (ClientsRequestManager.Instance.lockHeadEndBasicClientsManager)
                        {
                            ClientsRequestManager.Instance.readyBaseStateMachines.RemoveAll(AmeterReadings => AmeterReadings.asyncSentFlag);
                        }
                    }
                    catch (Exception e)
                    {
                        // Writes the message with both inner levels plus the stack trace to the
                        // AsyncEngine log.
                        string exceptionMessage = e.InnerException == null ? string.Empty : e.InnerException.Message;
                        string inerinererexceptionMessage = e.InnerException == null ? string.Empty : e.InnerException.InnerException == null ? string.Empty : e.InnerException.InnerException.Message;
                        string strErrorMessage = String.Format($" Exception in Async Send Engine HeadEndBasicServices " + e.Message + $"---" + exceptionMessage + $"---" + inerinererexceptionMessage + $"--- Stack Trace" + e.StackTrace);
                        

                        DebugFileLogger exceptionLogger = new DebugFileLogger();
                        exceptionLogger.logFilePath = "AsyncEngine";
                        exceptionLogger.writeEntry(strErrorMessage);
                    }
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                logger.writeEntry("End " + DateTime.Now);
            }
        }
        /// <summary>
        /// Sends the key transfer clients ready responses.
        /// </summary>
        private static void SendKeyTransferClientsReadyResponses()
        {
            DebugFileLogger logger = new DebugFileLogger();
            try
            {
                try
                {
                    logger.logFilePath = "SendKeyTransferClientsReadyResponses ";
                    logger.writeEntry("Start " + DateTime.Now);

                    if (ClientsRequestManager.Instance.readyKeyTransferResultDetails.Count() == 0)
                        return;
                    try
                    {

                        var readyTariff = new List<KeyTransferResultDetail>();
                        // Flagging after adding to the batch makes no difference here, because the
                        // queue is not touched until the removal step.
                        foreach (var readyReading in ClientsRequestManager.Instance.readyKeyTransferResultDetails.ToList())
                        {
                            readyTariff.Add(readyReading);
                            readyReading.asyncSentFlag = true;
                        }
                        if (service.MasterService.State != CommunicationState.Faulted)
                        {
                            service.MasterService.KeyTransferResponse(readyTariff);
                            // The removal runs under lockKeyTransferClientsManager and drops only
                            // items flagged in this or an earlier pass.
                            lock (ClientsRequestManager.Instance.lockKeyTransferClientsManager)
                            {

                                ClientsRequestManager.Instance.readyKeyTransferResultDetails.RemoveAll(c => c.asyncSentFlag);
                            }
                        }
                        else
                        {
                            service.OpenNew();
                        }

                    }
                    catch (Exception e)
                    {
                        DebugFileLogger.instance.writeEntry("Exception in Async Send Engine KeyTransferResponse --Exception Message: " + e.Message + " --Stack Trace: " + e.StackTrace);
                    }
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                logger.writeEntry("End " + DateTime.Now);
            }
        }

        /// <summary>
        /// Sends the image transfer clients ready responses.
        /// </summary>
        private static void SendImageTransferClientsReadyResponses()
        {
            DebugFileLogger logger = new DebugFileLogger();

            try
            {
                try
                {
                    logger.logFilePath = "SendImageTransferClientsReadyResponses ";
                    logger.writeEntry("Start " + DateTime.Now);

                    if (ClientsRequestManager.Instance.readyimageTransferResultDetails.Count() == 0)
                        return;
                    try
                    {
                        var readyimagetransfers = new List<ImageTransferResultDetail>();
                        foreach (var readyReading in ClientsRequestManager.Instance.readyimageTransferResultDetails.ToList())
                        {
                            readyimagetransfers.Add(readyReading);
                            readyReading.setAsyncSentFlag(true);
                        }
                        if (service.MasterService.State != CommunicationState.Faulted)
                        {
                            // The batch holds every image-transfer result queued at the moment of
                            // the copy, and all of it is passed in one call.
                            service.MasterService.ImageTransferResponse(readyimagetransfers);
                            lock (ClientsRequestManager.Instance.lockImageTransferClientsManager)
                            {

                                ClientsRequestManager.Instance.readyimageTransferResultDetails.RemoveAll(AmeterReadings => AmeterReadings.getAsyncSentFlag());
                            }
                        }
                        else
                        {
                            service.OpenNew();
                        }
                    }
                    catch (Exception e)
                    {
                        DebugFileLogger.instance.writeEntry("Exception in Async Send Engine SendImageTransferClientsReadyResponses --Exception Message: " + e.Message + " --Stack Trace: " + e.StackTrace);
                    }
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                logger.writeEntry("End " + DateTime.Now);
            }
        }



        /// <summary>
        /// Sends the tariff clients ready responses.
        /// </summary>
        private static void SendTariffClientsReadyResponses()
        {
            DebugFileLogger logger = new DebugFileLogger();

            try
            {
                try
                {
                    logger.logFilePath = "SendTariffClientsReadyResponses ";
                    logger.writeEntry("Start " + DateTime.Now);

                    if (ClientsRequestManager.Instance.readyTariffResultDetails.Count() == 0)
                        return;
                    try
                    {
                        var readyTariff = new List<TariffResultDetail>();
                        foreach (var readyReading in ClientsRequestManager.Instance.readyTariffResultDetails.ToList())
                        {
                            readyTariff.Add(readyReading);
                            readyReading.asyncSentFlag = true;
                        }
                        if (service.MasterService.State != CommunicationState.Faulted)
                        {
                            service.MasterService.TariffResponse(readyTariff);
                            // Removal runs under lockTariffClientsManager after TariffResponse
                            // returns. A thrown response leaves the whole batch queued for the
                            // next pass.
                            lock (ClientsRequestManager.Instance.lockTariffClientsManager)
                            {
                                    ClientsRequestManager.Instance.readyTariffResultDetails.RemoveAll(conReadings => conReadings.asyncSentFlag);

                            }
                        }
                        else
                        {
                            service.OpenNew();
                        }

                    }
                    catch (Exception e)
                    {
                        DebugFileLogger.instance.writeEntry("Exception in Async Send Engine ConnectDiscoonect --Exception Message: " + e.Message + " --Stack Trace: " + e.StackTrace);
                    }

                }
                catch (Exception)
                {
                }
            }
            finally
            {
                logger.writeEntry("End " + DateTime.Now);
            }
        }

        /// <summary>
        /// Sends the connect disconnect clients ready responses.
        /// </summary>
        private static void SendConnnectDisconnectClientsReadyResponses()
        {
            DebugFileLogger logger = new DebugFileLogger();

            try
            {
                try
                {
                    logger.logFilePath = "SendConnnectDisconnectClientsReadyResponses ";
                    logger.writeEntry("Start " + DateTime.Now);

                    if (ClientsRequestManager.Instance.readyConnectDisconnect.Count() == 0)
                        return;

                    try
                    {
                        var readyConnectDisconnect = new List<ConnectDisconnectResultDetail>();

                        foreach (var readyReading in ClientsRequestManager.Instance.readyConnectDisconnect.ToList())
                        {
                            readyConnectDisconnect.Add(readyReading);
                            readyReading.asyncSentFlag = true;
                        }
                        if (service.MasterService.State != CommunicationState.Faulted)
                        {
                            service.MasterService.ConnectDisconnectResponse(readyConnectDisconnect);
                            // Removal runs under lockconnectDisconnectRequests. Results queued
                            // while the response call was running are unflagged and therefore stay
                            // queued.
                            lock (ClientsRequestManager.Instance.lockconnectDisconnectRequests)
                            {
                                ClientsRequestManager.Instance.readyConnectDisconnect.RemoveAll(conReadings => conReadings.asyncSentFlag);

                            }
                        }
                        else
                        {
                            service.OpenNew();
                        }

                    }
                    catch (Exception e)
                    {
                        DebugFileLogger.instance.writeEntry("Exception in Async Send Engine ConnectDiscoonect --Exception Message: " + e.Message + " --Stack Trace: " + e.StackTrace);
                    }

                }
                catch (Exception)
                {
                }
            }
            finally
            {
                logger.writeEntry("End " + DateTime.Now);
            }
        }
        /// <summary>
        /// Copies and flags queued ConfigDeviceResultDetail items in the same way as the other
        /// senders. It then removes the flagged items under lockconfigDeviceRequests.
        /// </summary>
        private static void SendConfigDevicesClientsReadyResponses()
        {
            DebugFileLogger logger = new DebugFileLogger();

            try
            {
                try
                {
                    logger.logFilePath = "SendConfigDevicesClientsReadyResponses ";
                    logger.writeEntry("Start " + DateTime.Now);

                    // An empty queue returns at once, and the finally block still writes the End
                    // entry.
                    if (ClientsRequestManager.Instance.readyConfigDeviceDetails.Count() == 0)
                        return;

                    try
                    {
                        var readyConfigDevice = new List<ConfigDeviceResultDetail>();

                        foreach (var readyReading in ClientsRequestManager.Instance.readyConfigDeviceDetails.ToList())
                        {
                            readyConfigDevice.Add(readyReading);
                            readyReading.asyncSentFlag = true;
                        }

                        lock (ClientsRequestManager.Instance.lockconfigDeviceRequests)
                        {
                            ClientsRequestManager.Instance.readyConfigDeviceDetails.RemoveAll(conReadings => conReadings.asyncSentFlag);

                        }
                    }
                    catch (Exception e)
                    {
                        DebugFileLogger.instance.writeEntry("Exception in Async Send Engine ConfigDevices --Exception Message: " + e.Message + " --Stack Trace: " + e.StackTrace);
                    }
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                logger.writeEntry("End " + DateTime.Now);
            }
        }
    }
}
