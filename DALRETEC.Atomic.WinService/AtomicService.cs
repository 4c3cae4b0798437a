/*
 * Exposes head-end meter operations as a WCF service. Each operation takes a password string and
 * checks it with Authenticated. If it matches, the remaining arguments go to the matching static
 * method on HeadEndServices and that result is returned. A rejected password, and in most
 * operations any exception from the call, both become a sentinel result: null for object and list
 * results, false for bool, -1 for the thread count, or a plain return for void and Task. The class
 * holds no fields, so per-call instances share nothing of their own, and any shared state lives
 * behind HeadEndServices.
 */
using DALRETEC.Atomic.BusinessLogic.Services;
using DALRETEC.Atomic.Common.ServiceContracts;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.WinService
{
    /// <summary>
    /// PerCall gives every request a fresh instance and Multiple lets calls run concurrently, so
    /// any thread-safety needs fall on the static HeadEndServices members these operations call.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class AtomicService : ISecureAtomicService
    {
        /// <summary>
        /// This is an ordinal comparison against a fixed literal, so a null or differing pass
        /// returns false. HeForRfService keeps its own copy of this check with the same literal, so
        /// the two must change together.
        /// </summary>
        private bool Authenticated(string pass)
        {
            if (pass != "<authentication-password>")
            {
                return false;
            }
            return true;
        }
        public async Task<Contracts.HeadEndServiceParameter> GetMetersReadings(Contracts.HeadEndServiceParameter inputParam, string pass)
        {
            try
            {
                // The password check sits inside the try, so the caller cannot tell a rejected
                // password from a failed read: both come back as null.
                if (!Authenticated(pass)) return null;
                // Awaiting inside the try means a fault raised later by the task is caught below,
                // not just a synchronous throw.
                return await HeadEndServices.GetMetersReadings(inputParam);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public async Task<Contracts.HeadEndServiceParameter> SetMetersReadings(Contracts.HeadEndServiceParameter inputParam, string pass)
        {
            try
            {
                if (!Authenticated(pass)) return null;
                return await HeadEndServices.SetMetersReadings(inputParam);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public async Task<Contracts.HeadEndServiceParameter> ActionMetersReadings(Contracts.HeadEndServiceParameter inputParam, string pass)
        {
            try
            {
                if (!Authenticated(pass)) return null;
                return await HeadEndServices.ActionMetersReadings(inputParam);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public async Task<Contracts.HeadEndServiceParameter> ClockSync(Contracts.HeadEndServiceParameter inputParam, string pass)
        {
            try
            {
                if (!Authenticated(pass)) return null;
                return await HeadEndServices.ClockSync(inputParam);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// StartListen and KickListeners return nothing, so the caller gets no sign of whether the
        /// password was accepted or whether the call failed.
        /// </summary>
        public void StartListen(string pass)
        {
            try
            {
                if (!Authenticated(pass)) return;
                HeadEndServices.StartListen();
            }
            catch (Exception e)
            {
                return;
            }
        }
        /// <summary>
        /// This is a synchronous pass-through of an event name and its data. A false result can
        /// mean a bad password, an exception, or a false answer from HeadEndServices.
        /// </summary>
        public bool notifyBeltemex(string eventOccured, string data, string pass)
        {
            try
            {
                if (!Authenticated(pass)) return false;
                return HeadEndServices.notifyBeltemex(eventOccured, data);
            }
            catch (Exception e)
            {

                return false;
            }

        }
        public void KickListeners(string pass)
        {
            try
            {
                if (!Authenticated(pass)) return;
                HeadEndServices.KickListeners();
            }
            catch (Exception e)
            {
                return;
            }
        }
        /// <summary>
        /// A real thread count cannot be negative, so -1 marks a rejected or failed call; otherwise
        /// the count comes straight from HeadEndServices.
        /// </summary>
        public int HeadEndNumberOfThreads(string pass)
        {
            try
            {
                if (!Authenticated(pass)) return -1;
                return HeadEndServices.HeadEndNumberOfThreads();
            }
            catch (Exception e)
            {
                return -1;
            }
        }
        /// <summary>
        /// ImageTransfer, SendImageBlocks and ActivateImage each pass the same ImageTransferInput
        /// type to a separate HeadEndServices method. This class imposes no order among them, so
        /// any sequence is up to the caller and the business layer.
        /// </summary>
        public async Task<Contracts.ImageTransferResults> ImageTransfer(Contracts.ImageTransferInput imageTransferInput, string pass)
        {
            try
            {
                if (!Authenticated(pass)) return null;
                return await HeadEndServices.MetersImageTransfer(imageTransferInput);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// sending image blocks
        /// </summary>
        /// <param name="imageTransferInput"></param>
        /// <param name="pass"></param>
        /// <returns>negotiaion,sending image blocks resutls
        /// </returns>
        public async Task<Contracts.ImageTransferResults> SendImageBlocks(Contracts.ImageTransferInput imageTransferInput, string pass)
        {
            try
            {
                if (!Authenticated(pass)) return null;
                return await HeadEndServices.MetersSendImageBlocks(imageTransferInput);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public async Task<Contracts.ImageTransferResults> ActivateImage(Contracts.ImageTransferInput imageTransferInput, string pass)
        {
            try
            {
                if (!Authenticated(pass)) return null;
                return await HeadEndServices.MetersActivateImage(imageTransferInput);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public async Task<Contracts.TariffResult> TariffSetup(Contracts.TariffParameter tariffParameter, string pass)
        {
            try
            {
                if (!Authenticated(pass)) return null;
                return await HeadEndServices.SetMetersTariffs(tariffParameter);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Unlike its neighbours, this operation has no try/catch. An exception from ReadCalenders
        /// faults the returned task and reaches WCF instead of becoming null, while a bad password
        /// still yields null.
        /// </summary>
        public async Task<List<Contracts.MeterTariffOutput>> ReadCalender(Contracts.MeterTariffOutput.ActiveOrPassive activeOrPassive, List<Contracts.Meter> meters, string pass)
        {
            if (!Authenticated(pass)) return null;
            return await HeadEndServices.ReadCalenders(activeOrPassive, meters);
        }
        public async Task<Contracts.KeyTransferResult> KeyTransfer(Contracts.KeyTransferInput keyTransferInput, string pass)
        {
            try
            {
                if (!Authenticated(pass)) return null;
                return await HeadEndServices.MeterskeyTransfer(keyTransferInput);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public async Task KeyTransfer2(string pass)
        {
            try
            {
                if (!Authenticated(pass)) return;
            }
            catch (Exception e)
            {
                return;
            }
        }
        public async Task<Contracts.ConnectDisconnectResult> ConnectDisconnect(Contracts.ConnectDisconnectInput ConnectDisconnectInput, string pass)
        {
            try
            {
                if (!Authenticated(pass)) return null;
                return await HeadEndServices.MetersConnectDisconnect(ConnectDisconnectInput);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public async Task<Contracts.ConnectDisconnectResult> TFCMetersConnectDisconnect(Contracts.TfcConnectDisconnectInput tfcConnectDisconnectInput, string pass)
        {
            try
            {
                if (!Authenticated(pass)) return null;
                // The meters list is read from the input and also passed as a separate argument. A
                // null tfcConnectDisconnectInput therefore throws here, is caught below, and gives
                // null.
                return await HeadEndServices.TFCMetersConnectDisconnect(tfcConnectDisconnectInput, tfcConnectDisconnectInput.meters);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public async Task<List<Contracts.HeadEndHexOutput>> SendReceiveHex(Contracts.HeadEndHexInput headEndHexInput, string pass)
        {
            try
            {
                if (!Authenticated(pass)) return null;
                return await HeadEndServices.SendReceiveHex(headEndHexInput);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Like notifyBeltemex, this returns false both for a rejected password and for an
        /// exception, and true only when HeadEndServices.setConfigValues reports success.
        /// </summary>
        public bool setConfigValues(List<Contracts.ConfigKeyValue> input, string pass)
        {
            try
            {
                if (!Authenticated(pass)) return false;
                return HeadEndServices.setConfigValues(input);
            }
            catch (Exception e)
            {
                return false;
            }
        }
        public async Task<Contracts.ConfigDeviceResults> ConfigDevices(Contracts.ConfigDeviceInput configDeviceInput, string pass)
        {
            try
            {
                if (!Authenticated(pass)) return null;
                return await HeadEndServices.ConfigDevices(configDeviceInput);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public async Task<Contracts.IpPortResults> SetServerIpHexMeterDevices(Contracts.IpPortInput ipPortInput, string pass)
        {
            try
            {
                if (!Authenticated(pass)) return null;
                return await HeadEndServices.SetServerIpHexMeterDevices(ipPortInput);
            }
            catch (Exception e)
            {
                return null;
            }
        }
    }
}
