/*
 * Serves calls arriving from the RF side. registeration asks the master service to associate a
 * named meter, then frees that meter's invoke IDs if every one is taken. pushData decodes a
 * hex-encoded pushed frame into a data notification, turns its value into XML and syncs it to the
 * master. Each call times its steps with a stopwatch and writes one combined entry to its own
 * debug log.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using Contracts;
 
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Common.ServiceClients;
using DALRETEC.Atomic.Common.ServiceContracts;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols;
using DALRETEC.Atomic.Servers.SyncingToMaster;
using Hes.Models;
using Hes.Models.TransportLayers;
using ParsersAndDecoders;

namespace DALRETEC.Atomic.HeToRf
{
    public class HeToRfServices : IHeForRfService
    {

        public async Task registeration(string LogicalDeviceName, DateTime datetime)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            StringBuilder Logbuilder = new StringBuilder();
            DebugFileLogger dfl = new DebugFileLogger();
            dfl.logFilePath = "RfRegisteration";
            Logbuilder.Append($"before master call {stopWatch.Elapsed} ---");
            var service = new MasterServices();
            service.Open();
            // The server's first address from IpManipulations and the string form of IPAddress.Any
            // are sent along with the meter name and the caller's date and time.
            MeterInformation result = await service.MasterService.NewMeterAssociationAsync(
               IpManipulations.Instance.FirstIpAddress, LogicalDeviceName, System.Net.IPAddress.Any.ToString(), datetime);
            service.Close();
            Logbuilder.Append($"After master call {stopWatch.Elapsed} ---");
            // This runs only after the master call completes, so a failed association skips both
            // the release and the log entry.
            clearInvokeIds(LogicalDeviceName);
            Logbuilder.Append($"finished after {stopWatch.Elapsed} ---");
            dfl.writeEntry(Logbuilder.ToString());
        }
        private void clearInvokeIds(string LogicalDeviceName) {
            var meterFromList = (DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeter)Hes.Models.ConnectedMeters.getByName(LogicalDeviceName);
            // A meter absent from the connected list is left alone. A listed meter has its IDs
            // released only when none are free.
            if (meterFromList != null)
            {
                if (meterFromList.invokeIdManager.totallyBusy)
                    meterFromList.invokeIdManager.releaseAll();
            }
        }
        public async Task pushData(string dataString, string LogicalDeviceName, DateTime RfServerReceivedDateTime)
        {
            try
            {
                var stopWatch = new Stopwatch();
                stopWatch.Start();
                StringBuilder Logbuilder = new StringBuilder();
                DebugFileLogger dfl = new DebugFileLogger();
                dfl.logFilePath = "RfPushData";
                var madeMeter = new MeterFactory().createMeterRf(LogicalDeviceName);
                IMeterProtocol wrapperBased = new WrapperBased(madeMeter);
                // The connection manager is built from the bytes decoded from dataString, so
                // GetPacketAsync parses the pushed frame from them.
                wrapperBased.ConManager = new DummyConnectionManager(Utility.FillBytesByHexString(dataString));
                 APDU apdu= await wrapperBased.GetPacketAsync();
                TlvToXml tlvToXml = new TlvToXml();
                // Any APDU other than a DataNotification throws InvalidCastException here, which
                // leaves the method through the catch below.
                DataNotification dataNotification1 = (DataNotification)apdu;
                tlvToXml.MakeDataXml(dataNotification1.notificationBody.dataValue);
                string data = tlvToXml.genreate();
                // The push object is read from the second entry of the top-level structure. The
                // value must be a TlvStruct holding at least two entries.
                string pushObject = ((TlvStruct)dataNotification1.notificationBody.dataValue.val).tlvs[1].val.ToString();
                Logbuilder.Append($"before master call {stopWatch.Elapsed} ---");
                ISyncToMaster syncProcesses = new EveryEventSync();
                await syncProcesses.sync(madeMeter, LogicalDeviceName, dataNotification1.dateTime, pushObject, data, "RF");
                Logbuilder.Append($"After master call {stopWatch.Elapsed} ---");
                Logbuilder.Append($"finished after {stopWatch.Elapsed} ---");
                dfl.writeEntry(Logbuilder.ToString());

            }
            catch (Exception )
            {
                // The exception is rethrown with its stack trace intact, and no log entry is
                // written.
                throw;
            }
            
           

            
        }
        public string[] ListOfConnectedMeters(string headEndIp, string pass)
        {
            // This interface does not support listing meters, so every call throws.
            throw new NotSupportedException();
        }
    } }
