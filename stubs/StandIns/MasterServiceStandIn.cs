// Stand-in for the master server (IMasterService, client endpoint MasterService.IMasterService): answers from what it is sent and from standins.json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Common.MasterService;

namespace StandIns
{
    /// <summary>
    /// Keeps what the head-end sends in memory and prints one line per call. Meter keys come from
    /// the settings; an associated meter keeps the record it was given.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class MasterServiceStandIn : IMasterService
    {
        private readonly StandInSettings settings;
        private readonly object sync = new object();

        public List<string> HeadEnds { get; } = new List<string>();
        public Dictionary<string, MeterInformation> Meters { get; } = new Dictionary<string, MeterInformation>();
        public List<MeterEvent> Events { get; } = new List<MeterEvent>();
        public List<string> ErrorLogs { get; } = new List<string>();
        public List<HeadEndServiceParameter> Observers { get; } = new List<HeadEndServiceParameter>();
        public List<object> Responses { get; } = new List<object>();

        public MasterServiceStandIn(StandInSettings settings)
        {
            this.settings = settings;
        }

        private static void Log(string text)
        {
            Program.Log("master", text);
        }

        /// <summary>
        /// The meter's keys from the settings (its own entry, else "default"), or a MasterFault when
        /// the settings hold none.
        /// </summary>
        private MeterInformation KeysFor(string meterName)
        {
            var keys = settings.KeysOf(meterName);
            if (keys == null)
                throw new FaultException<MasterFault>(new MasterFault { Result = false, Message = "Unknown meter", Description = "No keys for " + meterName }, "Unknown meter " + meterName);
            return new MeterInformation
            {
                CosemLogicalDeviceName = meterName,
                GlobalBroadcastEncryptionKey = keys.GlobalBroadcastEncryptionKey,
                GlobalUnicastEncryptionKey = keys.GlobalUnicastEncryptionKey,
                Authenticationkey = keys.Authenticationkey,
                MasterKey = keys.MasterKey,
                LlsPassword = keys.LlsPassword,
                DedicatedUnicastEncryptionKey = keys.DedicatedUnicastEncryptionKey,
                CipheredEnabled = keys.CipheredEnabled,
                Protocol = keys.Protocol,
                TcpUdp = keys.TcpUdp,
                Port = keys.Port
            };
        }

        public HeInitializationValues GetHeInitializationValues()
        {
            Log("GetHeInitializationValues -> logger " + settings.HeInitializationValues.loggerIp + ", mqtt " + settings.HeInitializationValues.mqttEnabled + " " + settings.HeInitializationValues.mqttServer + ":" + settings.HeInitializationValues.mqttServerPort);
            return settings.HeInitializationValues;
        }

        public void newServerRegistration(string serverIp, string role)
        {
            lock (sync)
            {
                HeadEnds.Remove(serverIp);
                HeadEnds.Add(serverIp);
            }
            Log("newServerRegistration " + serverIp + " " + role);
        }

        // Operations the head-end never calls.
        public List<string> GetAtomicHeadEnds() { throw new NotSupportedException(); }
        public void InsertMeterInformation(MeterInformation meterInfo) { throw new NotSupportedException(); }
        public void RegisterEventLog(List<AtomicEventLog> atomicEventLogs) { throw new NotSupportedException(); }
        public void AsyncPartialResponse(List<Reading> readings) { throw new NotSupportedException(); }

        public MeterInformation NewMeterAssociation(string atomicIpAddress, string meterName, string meterIpAddress, DateTime registerDate)
        {
            lock (sync)
            {
                MeterInformation meter;
                if (!Meters.TryGetValue(meterName, out meter))
                {
                    meter = KeysFor(meterName);
                    meter.Id = Meters.Count + 1;
                    Meters.Add(meterName, meter);
                }
                meter.IpAddress = meterIpAddress;
                Log("NewMeterAssociation " + meterName + " at " + meterIpAddress + " via " + atomicIpAddress + " " + registerDate.ToString("s") + " -> id " + meter.Id);
                return meter;
            }
        }

        public List<MeterInformation> NewMetersAssociation(string atomicIpAddress, List<NewMeterAssociation> meterAssociations)
        {
            Log("NewMetersAssociation " + meterAssociations.Count + " meters via " + atomicIpAddress);
            return meterAssociations.Select(m => NewMeterAssociation(atomicIpAddress, m.meterName, m.meterIpAddress, m.registeredDateTime)).ToList();
        }

        public MeterInformation GetMeterKey(string meterName)
        {
            lock (sync)
            {
                MeterInformation meter;
                if (!Meters.TryGetValue(meterName, out meter))
                    meter = KeysFor(meterName);
                Log("GetMeterKey " + meterName + " -> id " + meter.Id);
                return meter;
            }
        }

        public void NewEvent(string atomicIpAddress, string atomicPort, List<MeterEvent> meterEvents)
        {
            lock (sync)
            {
                Events.AddRange(meterEvents);
            }
            Log("NewEvent " + meterEvents.Count + " from " + atomicIpAddress + ": " + string.Join("; ", meterEvents.Select(e => e.meterName + " " + e.transportServiceType + " " + e.eventOfMeter + " " + e.meterData)));
        }

        public void CreateErrorLog(string message, string stackTrace)
        {
            lock (sync)
            {
                ErrorLogs.Add(message + Environment.NewLine + stackTrace);
            }
            Log("CreateErrorLog " + message.Trim());
        }

        private void Observe(string kind, HeadEndServiceParameter headEndServiceParameter)
        {
            lock (sync)
            {
                Observers.Add(headEndServiceParameter);
            }
            Log(kind + " " + headEndServiceParameter.RequestId + " " + headEndServiceParameter.RequestType + " " + (headEndServiceParameter.MetersReadings == null ? 0 : headEndServiceParameter.MetersReadings.Count) + " meters");
        }

        public void RegisterGetServiceObserver(string pass, HeadEndServiceParameter headEndServiceParameter)
        {
            Observe("RegisterGetServiceObserver", headEndServiceParameter);
        }

        public void RegisterSetServiceObserver(string pass, HeadEndServiceParameter headEndServiceParameter)
        {
            Observe("RegisterSetServiceObserver", headEndServiceParameter);
        }

        public void RegisterActionServiceObserver(string pass, HeadEndServiceParameter headEndServiceParameter)
        {
            Observe("RegisterActionServiceObserver", headEndServiceParameter);
        }

        private void AddResponses<T>(string kind, List<T> results)
        {
            lock (sync)
            {
                Responses.AddRange(results.Cast<object>());
            }
            Log(kind + " " + results.Count);
        }

        public bool asyncPartialResponseErrors(List<ReadingQuality> readingQualities)
        {
            AddResponses("asyncPartialResponseErrors", readingQualities);
            return true;
        }

        public void TariffResponse(List<TariffResultDetail> results)
        {
            AddResponses("TariffResponse", results);
        }

        public void ImageTransferResponse(List<ImageTransferResultDetail> results)
        {
            AddResponses("ImageTransferResponse", results);
        }

        public void ConnectDisconnectResponse(List<ConnectDisconnectResultDetail> results)
        {
            AddResponses("ConnectDisconnectResponse", results);
        }

        public void KeyTransferResponse(List<KeyTransferResultDetail> results)
        {
            AddResponses("KeyTransferResponse", results);
        }

        public void HeadEndHexResponse(List<HeadEndHexOutput> results)
        {
            AddResponses("HeadEndHexResponse", results);
        }

        // The Async twins share their sync operation's Action, so the dispatcher calls the sync one.
        public Task AsyncPartialResponseAsync(List<Reading> readings) { AsyncPartialResponse(readings); return Task.CompletedTask; }
        public Task<MeterInformation> NewMeterAssociationAsync(string atomicIpAddress, string meterName, string meterIpAddress, DateTime registerDate) { return Task.FromResult(NewMeterAssociation(atomicIpAddress, meterName, meterIpAddress, registerDate)); }
        public Task NewEventAsync(string atomicIpAddress, string atomicPort, List<MeterEvent> meterEvents) { NewEvent(atomicIpAddress, atomicPort, meterEvents); return Task.CompletedTask; }
        public Task<List<MeterInformation>> NewMetersAssociationAsync(string atomicIpAddress, List<NewMeterAssociation> meterAssociations) { return Task.FromResult(NewMetersAssociation(atomicIpAddress, meterAssociations)); }
        public Task newServerRegistrationAsync(string serverIp, string role) { newServerRegistration(serverIp, role); return Task.CompletedTask; }
        public Task CreateErrorLogAsync(string message, string stackTrace) { CreateErrorLog(message, stackTrace); return Task.CompletedTask; }
        public Task<List<string>> GetAtomicHeadEndsAsync() { return Task.FromResult(GetAtomicHeadEnds()); }
        public Task InsertMeterInformationAsync(MeterInformation meterInfo) { InsertMeterInformation(meterInfo); return Task.CompletedTask; }
        public Task<MeterInformation> GetMeterKeyAsync(string meterName) { return Task.FromResult(GetMeterKey(meterName)); }
        public Task TariffResponseAsync(List<TariffResultDetail> results) { TariffResponse(results); return Task.CompletedTask; }
        public Task ImageTransferResponseAsync(List<ImageTransferResultDetail> results) { ImageTransferResponse(results); return Task.CompletedTask; }
        public Task ConnectDisconnectResponseAsync(List<ConnectDisconnectResultDetail> results) { ConnectDisconnectResponse(results); return Task.CompletedTask; }
        public Task KeyTransferResponseAsync(List<KeyTransferResultDetail> results) { KeyTransferResponse(results); return Task.CompletedTask; }
        public Task HeadEndHexResponseAsync(List<HeadEndHexOutput> results) { HeadEndHexResponse(results); return Task.CompletedTask; }
        public Task RegisterEventLogAsync(List<AtomicEventLog> atomicEventLogs) { RegisterEventLog(atomicEventLogs); return Task.CompletedTask; }
        public Task<HeInitializationValues> GetHeInitializationValuesAsync() { return Task.FromResult(GetHeInitializationValues()); }
        public Task RegisterGetServiceObserverAsync(string pass, HeadEndServiceParameter headEndServiceParameter) { RegisterGetServiceObserver(pass, headEndServiceParameter); return Task.CompletedTask; }
        public Task RegisterSetServiceObserverAsync(string pass, HeadEndServiceParameter headEndServiceParameter) { RegisterSetServiceObserver(pass, headEndServiceParameter); return Task.CompletedTask; }
        public Task RegisterActionServiceObserverAsync(string pass, HeadEndServiceParameter headEndServiceParameter) { RegisterActionServiceObserver(pass, headEndServiceParameter); return Task.CompletedTask; }
        public Task<bool> asyncPartialResponseErrorsAsync(List<ReadingQuality> readingQualities) { return Task.FromResult(asyncPartialResponseErrors(readingQualities)); }
    }
}
