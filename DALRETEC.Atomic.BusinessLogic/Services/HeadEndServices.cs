/*
 * Takes meter requests (readings, clock sync, firmware image steps, tariffs, connect/disconnect,
 * key transfer, device configuration and server address writes) and hands each one to its service
 * class. It also offers status and test helpers for the head end server. Several request methods
 * put a new Guid on both the input and the returned result so the caller can match later work to
 * the request. When an input asks for asynchronous handling, the method starts the work and
 * returns a result holding only that id; otherwise it awaits the service and fills in the result's
 * details. HeForRfServices forwards RF pushes and registrations, and StatusServices reports thread
 * counts and the connected meter names.
 */
using Contracts;
using DALRETEC.Atomic.BusinessLogic.Server;
using Hes.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DALRETEC.Atomic.Core.Queues.Clients.ClientsRequests;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Services;
using DALRETEC.Atomic.Servers;
using DALRETEC.Atomic.Ciphering;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using static Contracts.ServiceEnums;
using System.IO.Pipes;
using System.Runtime.Serialization.Json;
using DALRETEC.Atomic.ClockSync;
using DALRETEC.Atomic.ImageTransfer.Services;
using DALRETEC.Atomic.Tariff.Services;
using DALRETEC.Atomic.ConnectDisconnect;
using DALRETEC.Atomic.ConfigDevices;
using DALRETEC.Atomic.Common.ServiceContracts;
using DALRETEC.Atomic.HeToRf;
using DALRETEC.Atomic.KeyManagement.Services;
using DALRETEC.Atomic.KeyManagement.KeyTransferResultLogger;

namespace DALRETEC.Atomic.BusinessLogic.Services
{
    public class HeadEndServices
    { 
        #region Meters Requests
        private static bool _isListenerServerStarted = false;
        /// <summary>
        /// The request wrapper is built before the try, so only failures from Initialize or from
        /// the read itself are caught. Those failures come back as a single message for the MDM, so
        /// the caller always receives a HeadEndServiceParameter instead of an exception.
        /// </summary>
        public static async Task<HeadEndServiceParameter> GetMetersReadings(HeadEndServiceParameter inputParam)
        {
            var headEndBasicRequests = new HeadEndBasicRequests(inputParam);

            try
            {
                var myInputParam = headEndBasicRequests.Initialize();

                return await BasicServices.GetMetersReadings(myInputParam);
            }
            catch (Exception ex)
            {
                return headEndBasicRequests.ReturnSingleMessageToMdm(ex.Message);
            }
        }


        /// <summary>
        /// Same shape as GetMetersReadings, sent to the set path: an exception's text is returned
        /// as the single message and not thrown.
        /// </summary>
        public static async Task<HeadEndServiceParameter> SetMetersReadings(HeadEndServiceParameter inputParam)
        {
            var headEndBasicRequests = new HeadEndBasicRequests(inputParam);

            try
            {
                var myInputParam = headEndBasicRequests.Initialize();

                return await BasicServices.SetMetersReadings(myInputParam);
            }
            catch (Exception ex)
            {
                return headEndBasicRequests.ReturnSingleMessageToMdm(ex.Message);
            }
        }

        /// <summary>
        /// Same shape again, sent to the action path, with the same conversion of exceptions into a
        /// single message.
        /// </summary>
        public static async Task<HeadEndServiceParameter> ActionMetersReadings(HeadEndServiceParameter inputParam)
        {
            var headEndBasicRequests = new HeadEndBasicRequests(inputParam);

            try
            {
                var myInputParam = headEndBasicRequests.Initialize();

                return await BasicServices.ActionMetersReadings(myInputParam);
            }
            catch (Exception ex)
            {
                return headEndBasicRequests.ReturnSingleMessageToMdm(ex.Message);
            }
        }
        /// <summary>
        /// Unlike the three methods above, there is no catch here, so an exception from Initialize
        /// or from the sync reaches the caller.
        /// </summary>
        public static async Task<HeadEndServiceParameter> ClockSync(HeadEndServiceParameter inputParam)
        {
            var headEndBasicRequests = new HeadEndBasicRequests(inputParam);

            var myInputParam = headEndBasicRequests.Initialize();

            return await new ClockSyncServices().sync(myInputParam);
        }

        /// <summary>
        /// Adds one detail per meter activation entry, each carrying the firmware's image
        /// identifier and the input's guid as its parent. The whole result object is then passed to
        /// the transfer service.
        /// </summary>
        public static async Task<ImageTransferResults> MetersImageTransfer(ImageTransferInput imageTransferInput)
        {
            ImageTransferResults imageTransferResults = new ImageTransferResults();
            imageTransferResults.guidParent = imageTransferInput.guidImageTransferInput;
            //start to fill image transfer result object with meter tracking code
            foreach (MeterActivationInfo m in imageTransferInput.meterActivationInfos)
            {
                ImageTransferResultDetail i = new ImageTransferResultDetail();
                i.imageIdentifier = imageTransferInput.firmware.imageIdentifier;
                i.meter = m.meter;
                i.parentGuid = imageTransferInput.guidImageTransferInput;
                imageTransferResults.imageTransferResultDetails.Add(i);
            }
            //End to fill image transfer result object with meter tracking code
          
            ImageTransferServices image = new ImageTransferServices(imageTransferInput);
            // This call is not awaited, so the prefilled result is returned without awaiting
            // anything from the transfer service.
            image.MetersAsyncImageTransfer(imageTransferResults);

            return imageTransferResults ;
        }
        /// <summary>
        /// Builds the same per-meter details as MetersImageTransfer; only the service step differs,
        /// here the sending of image blocks.
        /// </summary>
        public static async Task<ImageTransferResults> MetersSendImageBlocks(ImageTransferInput imageTransferInput)
        {
            ImageTransferResults imageTransferResults = new ImageTransferResults();
            imageTransferResults.guidParent = imageTransferInput.guidImageTransferInput;
            //start to fill image transfer result object with meter tracking code
            foreach (MeterActivationInfo m in imageTransferInput.meterActivationInfos)
            {
                ImageTransferResultDetail i = new ImageTransferResultDetail();
                i.imageIdentifier = imageTransferInput.firmware.imageIdentifier;
                i.meter = m.meter;
                i.parentGuid = imageTransferInput.guidImageTransferInput;
                imageTransferResults.imageTransferResultDetails.Add(i);
            }
            //End to fill image transfer result object with meter tracking code
            ImageTransferServices image = new ImageTransferServices(imageTransferInput);
            image.MetersAsyncSendImageBlocks(imageTransferResults);
            return imageTransferResults;
        }
        /// <summary>
        /// Same per-meter details again; the service step here is the activation of the image.
        /// </summary>
        public static async Task<ImageTransferResults> MetersActivateImage(ImageTransferInput imageTransferInput)
        {
            ImageTransferResults imageTransferResults = new ImageTransferResults();
            imageTransferResults.guidParent = imageTransferInput.guidImageTransferInput;
            //start to fill image transfer result object with meter tracking code
            foreach (MeterActivationInfo m in imageTransferInput.meterActivationInfos)
            {
                ImageTransferResultDetail i = new ImageTransferResultDetail();
                i.imageIdentifier = imageTransferInput.firmware.imageIdentifier;
                i.meter = m.meter;
                i.parentGuid = imageTransferInput.guidImageTransferInput;
                imageTransferResults.imageTransferResultDetails.Add(i);
            }
            //End to fill image transfer result object with meter tracking code
            ImageTransferServices image = new ImageTransferServices(imageTransferInput);
            image.MetersAsyncActivateImage(imageTransferResults);
            return imageTransferResults;
        }
        public static async Task<TariffResult> SetMetersTariffs(TariffParameter tariffParameter)
        {
            return await FinalTariffServices.SetMetersTariffs(tariffParameter);
        }
        /// <summary>
        /// The new Guid is written onto the input before dispatch, so the service and the returned
        /// result carry the same RequestId.
        /// </summary>
        public static async Task<ConnectDisconnectResult> TFCMetersConnectDisconnect (TfcConnectDisconnectInput tfcConnectDisconnectInput, List< Meter > meters)
        {

            //get uniqe request id to each requst
            Guid requestId = Guid.NewGuid();
            tfcConnectDisconnectInput.RequestId = requestId;
           
            ConnectDisconnectResult res = new ConnectDisconnectResult
            {
                RequestId = requestId
                
            };
            //check if request is sync or async
            if (tfcConnectDisconnectInput.syncAsync == MdmRequestSyncAsyncType.Async)
            { 
                // An asynchronous request starts the work and returns a result holding only
                // RequestId; ConnectDisconnectResultDetails is not assigned on this path.
                new ConnectDisconnectServices().MetersAsyncConnectDisconnect(tfcConnectDisconnectInput,meters);
            }
            else
            {
                res.ConnectDisconnectResultDetails =await new ConnectDisconnectServices().MetersSyncConnectDisconnect(tfcConnectDisconnectInput,meters);
            }
            return res;
        }

        /// <summary>
        /// Same flow as the TFC variant, but the meters travel inside the input and the request id
        /// is stored in its guidImageTransferInput field.
        /// </summary>
        public static async Task<ConnectDisconnectResult> MetersConnectDisconnect(ConnectDisconnectInput ConnectDisconnectInput)
        {
            //get uniqe request id to each requst
            Guid requestId = Guid.NewGuid();
            ConnectDisconnectInput.guidImageTransferInput = requestId;
            
            ConnectDisconnectResult res = new ConnectDisconnectResult
            {
                RequestId = requestId
                
            };

            //check if request is sync or async
            if (ConnectDisconnectInput.syncAsync == MdmRequestSyncAsyncType.Async)
            {
              

                 new ConnectDisconnectServices().MetersAsyncConnectDisconnect(ConnectDisconnectInput);

              
            }
            else
            {
                res.ConnectDisconnectResultDetails =await new ConnectDisconnectServices().MetersSyncConnectDisconnect(ConnectDisconnectInput);
            }


            return res;
        }
        //cosem calender tariff
        public static async Task<List<MeterTariffOutput>> ReadCalenders(MeterTariffOutput.ActiveOrPassive activeOrPassive, List<Meter> meters)
        {
            return await FinalTariffServices.ReadCalenders(activeOrPassive, meters);
        }
        //cosem key transfer
        public static async Task<KeyTransferResult> MeterskeyTransfer(KeyTransferInput keyTransferInput)
        {
            // The result reuses the caller's guidParent and does not make a new Guid, and every
            // per-meter transfer is tagged with that same id.
            var res = new KeyTransferResult
            {
                guidParent = keyTransferInput.guidParent
            };
            if (keyTransferInput.syncAsync == MdmRequestSyncAsyncType.Async)
            {
                foreach (var meterKey in keyTransferInput.metersKeys)
                {
                    // Each meter gets its own task and an async logger bound to that meter and id.
                    // The tasks are not kept, so the returned result carries only guidParent.
                    Task.Run(async () =>
                    {
                        await new SecuritySetup(new AsyncKeyTransferResultLogger(meterKey.meter, keyTransferInput.guidParent)).keyTransfer(keyTransferInput.guidParent, meterKey);

                    });
                }
            }
            else
            {
                // One detail per key entry is created up front, keyed by the entry itself.
                // ToDictionary throws if two entries compare equal, which fails the whole
                // synchronous request before any transfer starts.
                var dic = keyTransferInput.metersKeys.ToDictionary(keys => keys, keys => new KeyTransferResultDetail
                {
                    MeterTrackingCode = keys.meter.MeterTrackingCode,
                    RequestId = keyTransferInput.guidParent
                });


                var tasks = new List<Task>();
                foreach (var meterKey in keyTransferInput.metersKeys)
                {
                    // Each task gets a logger that wraps that entry's own detail object, so the
                    // transfers write into separate details and share no list.
                    tasks.Add(Task.Run(async () =>
                    {
                        //Returns a list of keytransferDetails to every meter
                        await new SecuritySetup(new SyncKeyTransferResultLogger(dic[meterKey])).keyTransfer(keyTransferInput.guidParent, meterKey);
                    }));
                }
                // All transfers finish before the details are collected; if any task faulted, its
                // exception is rethrown here and no result is returned.
                await Task.WhenAll(tasks);
                res.keyTransferResultDetails = dic.Values.ToList();
            }
            return res;
        }
        #endregion
        //Head End server Methods

        #region HeadEnd Server Methods

        public static bool StartListen() 
        {
            // Returns whatever the singleton server's initialize reports.
            return HeadEndServer.Instance.initialize();
        }

        public static bool notifyBeltemex(string eventOccured, string data)
        {
            return HeadEndServer.Instance.notifyBeltemex(eventOccured, data);
        }

        /// <summary>
        /// Asks the server manager to kick its listeners; the returned 1 is constant and says
        /// nothing about the outcome.
        /// </summary>
        public static int KickListeners()
        {
            ServerManager.Instance.Kick();
            return 1;
        }

        /// <summary>
        /// Counts every OS thread in this process, not only the threads serving meters.
        /// </summary>
        public static int HeadEndNumberOfThreads()
        {
            return StatusServices.getNumberOfThreads();
        }


        public static string[] ListOfConnectedMeters()
        {
            return StatusServices.getConnectedMeters();

        }
        /// <summary>
        /// Lists only meters whose connection manager's listener matches ipAddrs, and logs the
        /// count, as StatusServices.getConnectedMeters(string) does.
        /// </summary>
        public static string[] ListOfConnectedMeters(string ipAddrs)
        {
            return StatusServices.getConnectedMeters(ipAddrs);

        }
        public static void ConnectionHistory()
        {

        }
        /// <summary>
        /// Wraps the count in a one-element array; for example, three connected meters give {
        /// "Total Count = 3" }.
        /// </summary>
        public static string[] NumberOfConnectedMeters()
        {
            return new List<String>
            {
                "Total Count = " + StatusServices.getConnectedMeters().Count().ToString()
            }.ToArray();
            
        }
        #endregion

        #region Ciphering Tests and Naming Tests
        //test encryption with fixed message and key and catch any bug in Encrupt method
        public static string testEncrypt()
        {
            return CipherTest.testEncryptBug();
        }
        public static string testDecrypt(string  inp)
        {
            return CipherTest.testDecrypt(inp);
        }
        public static string testSystemTitle(string inp)
        {
            // NamingTest returns an object, and only its sysT text is passed back.
            return NamingTest.testSystemTitle(inp).sysT;
        }
        public static string testCOSEMLogicalDeviceName(string inp)
        {
            // The logical device name is first turned into a system title, then reduced to its
            // sysT text as in testSystemTitle.
            return NamingTest.testCOSEMLogicalDeviceName(inp).toSystemTitle().sysT;
        }
        #endregion

        /// <summary>
        /// Passes the hex exchange straight to BasicServices, and any exception reaches the caller
        /// unchanged.
        /// </summary>
        public static async Task<List<HeadEndHexOutput>> SendReceiveHex(HeadEndHexInput headEndHexInput)
        {
              
            try
            {
                return  await BasicServices.SendReceiveHex(headEndHexInput);
                
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Returns what ConfigurableConsts.update reports for the key/value pairs; exceptions reach
        /// the caller.
        /// </summary>
        public static bool setConfigValues(List<ConfigKeyValue> input)
        {
            
            try
            {
                return ConfigurableConsts.update(input);
                
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static async Task<ConfigDeviceResults> ConfigDevices(ConfigDeviceInput configDeviceInput)
        {
            //get uniqe request id for each request

            Guid requestId = Guid.NewGuid();
            // The Guid goes on the input before the service is built, so the service sees the same
            // RequestId that the caller gets back.
            configDeviceInput.guidInput = requestId;
            ConfigDeviceResults res = new ConfigDeviceResults
            {
                RequestId = requestId

            };


            // Async mode starts AsyncConfig without awaiting it and returns only RequestId; sync
            // mode awaits SyncConfig to get the details.
            if (configDeviceInput.syncAsync == MdmRequestSyncAsyncType.Async)
            {
                new ConfigDeviceServices(configDeviceInput).AsyncConfig();
            }
            else
            {
                res.ConfigDeviceResultDetails = await new ConfigDeviceServices(configDeviceInput).SyncConfig();
            }

            return res;
        }
        /// <summary>
        /// Writes the server's "Ip:Port" as the one destination of each meter's auto connect object.
        /// Like ConfigDevices, the input takes the returned RequestId, and an asynchronous request
        /// returns at once with no details while the writes go on.
        /// </summary>
        public static async Task<IpPortResults> SetServerIpHexMeterDevices(IpPortInput ipPortInput)
        {
            ipPortInput.guidInput = Guid.NewGuid();
            IpPortResults res = new IpPortResults { RequestId = ipPortInput.guidInput };
            // Writes start for every meter in both modes, each on the thread pool. Only a
            // synchronous request awaits them, and then the details come back in the same order as
            // ipPortInput.meters. On the async path the details are not collected.
            var writes = Task.WhenAll(ipPortInput.meters.Select(m => Task.Run(() => SetServerIp(m, ipPortInput))));
            if (ipPortInput.syncAsync != MdmRequestSyncAsyncType.Async)
                res.IpPortResultDetails = (await writes).ToList();
            return res;
        }

        /// <summary>
        /// The detail is created before the try. Any exception raised during the write becomes its
        /// Message instead of propagating, and IsSuccessful is then not assigned.
        /// </summary>
        private static async Task<IpPortResultDetail> SetServerIp(Meter meter, IpPortInput ipPortInput)
        {
            var detail = new IpPortResultDetail { RequestId = ipPortInput.guidInput, MeterTrackingCode = meter.MeterTrackingCode };
            try
            {
                var list = MeterObjectsInformation.AUTO_CONNECT_DestinationList;
                string destination = ipPortInput.Ip + ":" + ipPortInput.Port;
                // The value is an array holding one ASCII octet string whose length is the
                // character count of Ip:Port. For example, a 9-character Ip with Port 4059 gives 9
                // + 1 + 4 = 14.
                TLV destinations = new TLV(Data_Formats.Data.array, 1, new[] { new TLV(Data_Formats.Data.octet_string, (uint)destination.Length, destination, TLV.ReadingType_HE_MDM.Ascii) });
                // Sends one Set to the auto connect destination list object, addressed by the
                // class id, instance id and attribute id taken from MeterObjectsInformation.
                Reading reading = await BasicServices.SingleGetSetAction(meter, new Reading { capture_Definition = new Capture_Definition { class_id = list.class_id, logical_name = list.instance_id, attributeOrMethod_index = list.attribute_id }, ValueTLV = destinations }, BasicServices.GetSetAction.Set);
                detail.IsSuccessful = ResultChecker.SingleCheckSuccess(reading);
                // Joins every quality's error string with spaces; a quality with no Comment adds
                // an empty piece.
                detail.Message = string.Join(" ", reading.LatestReadingQualities.Select(q => q.Comment?.errorString));
            }
            catch (Exception ex)
            {
                detail.Message = ex.Message;
            }
            // Stamped in local time after either outcome.
            detail.ResponseToMdmDateTime = DateTime.Now;
            return detail;
        }
    }


    /// <summary>
    /// Each call creates a new HeToRfServices and awaits it through IHeForRfService, so no state
    /// carries over between calls.
    /// </summary>
    public static class HeForRfServices
    {
        public static async Task pushData(string data, string LogicalDeviceName, DateTime RfServerReceivedDateTime)
        {
            IHeForRfService serv = new HeToRfServices();
            await serv.pushData(data, LogicalDeviceName, RfServerReceivedDateTime);
        }
        public static async Task registeration(string LogicalDeviceName, DateTime datetime)
        {
            IHeForRfService serv = new HeToRfServices();
            await serv.registeration(LogicalDeviceName, datetime);
        }
       
    }
    public class StatusServices
    {
        public static int getNumberOfThreads()
        {
            return Process.GetCurrentProcess().Threads.Count;
        }

        public static string[] getConnectedMeters()
        {
            try
            {
                // Passes null as the filter, unlike the address overload below, and rethrows any
                // exception.
                var s = ConnectedMeters.Instance.getMetersName(null).ToArray<String>();
                return s;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            
        }

        public static string[] getConnectedMeters(string ipAddress)
        {
            // A new logger is made on each call, with logFilePath set to ListOfConnectedMeters,
            // and it records the count or the failure.
            DebugFileLogger fileLogger = new DebugFileLogger();
            fileLogger.logFilePath = "ListOfConnectedMeters";
            StringBuilder sb = new StringBuilder();
            String[] s = { };

            try
            {
                  // Only meters with a connection manager whose ListenerBeltemex equals the given
                  // address are listed; meters with no ConManager are skipped.
                  s = ConnectedMeters.Instance.getMetersName(me => me.ConManager != null && me.ConManager.ListenerBeltemex == ipAddress).ToArray<String>();

                // If the name list is null, a count of zero is logged.
                if (s != null)
                {
                    sb.AppendLine($" connected meters is: {s.Length}");
                }
                else
                {
                    sb.AppendLine($" connected meters is: 0");
                }
            }
            catch (Exception e)
            {
                // On failure, the message and stack trace are added to the log text before the
                // exception is rethrown; the finally block writes that text in both cases.
                StackTrace st = new StackTrace(e, true);
                sb.AppendLine($" ############ Get connected counters Exception ########### ErrorMessage {e.Message.ToString()} Line: {st.ToString()}");
                throw e;
            }
            finally
            {
                fileLogger.writeEntry(sb.ToString());
            }

            // Returns the matching meter names; when no meter matches, the array is empty.
            return s;


        }

        
    }
}
