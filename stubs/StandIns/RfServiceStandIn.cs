// Stand-in for the RF server (RfService.IHeadEndService): passes each packet the head-end sends to the DLMS meter stand-in behind its RF device and hands back that meter's answer; no RF radio logic.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Common.RfService;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;

namespace StandIns
{
    /// <summary>
    /// Behind each device address stands a DlmsMeterStandIn for the meter registered with the master
    /// whose logical device name gives that address (RfDeviceId), made at its first packet.
    /// SendRequest records the packet (a wrapped APDU) for its device with the meter's answer as
    /// MainPacket; RecieveResponses returns that record. Without a meter, or for a packet the meter
    /// does not answer, MainPacket stays empty, which the head-end reads as a silent meter.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class RfServiceStandIn : IHeadEndService
    {
        private readonly object sync = new object();
        private readonly MasterServiceStandIn master;
        private long lastId;

        public Dictionary<string, RfRequest> Requests { get; } = new Dictionary<string, RfRequest>();

        /// <summary>
        /// The meters behind the RF server by device address.
        /// </summary>
        public Dictionary<string, DlmsMeterStandIn> Meters { get; } = new Dictionary<string, DlmsMeterStandIn>();

        public RfServiceStandIn(MasterServiceStandIn master)
        {
            this.master = master;
        }

        private static string DeviceAddress(string name)
        {
            return RfDeviceId.fillByLogicalDevName(new COSEMLogicalDeviceName(name)).ToString();
        }

        /// <summary>
        /// The meter at the device address, made for the last meter registered with that address, or null.
        /// </summary>
        private DlmsMeterStandIn MeterAt(string deviceAddress)
        {
            DlmsMeterStandIn meter;
            if (!Meters.TryGetValue(deviceAddress, out meter))
            {
                var name = master.Meters.Keys.ToArray().LastOrDefault(n => n.Length == COSEMLogicalDeviceName.LENGTH && DeviceAddress(n) == deviceAddress);
                if (name != null)
                    Meters[deviceAddress] = meter = new DlmsMeterStandIn(name);
            }
            return meter;
        }

        private static void Log(string text)
        {
            Program.Log("rf", text);
        }

        public bool SendRequest(string Packet, string deviceAddress)
        {
            lock (sync)
            {
                var answer = MeterAt(deviceAddress)?.AnswerFrame(Utility.FillBytesByHexString(Packet).ToArray());
                Requests[deviceAddress] = new RfRequest
                {
                    Id = ++lastId,
                    MainPacket = answer?.ConvertToHexStringWithout(),
                    RecieveDateTime = DateTime.Now,
                    DeviceAddress = deviceAddress,
                    IsRequest = true,
                    Packet = Packet,
                    SentPacket = Packet,
                    LenSentPacket = Packet.Length / 2,
                    SendDateTime = DateTime.Now,
                    WasSent = true
                };
            }
            Log("SendRequest " + deviceAddress + " " + Packet);
            return true;
        }

        public RfRequest RecieveResponses(int len, string deviceAddress)
        {
            Log("RecieveResponses " + len + " " + deviceAddress);
            return RecieveResponsesWithoutLen(deviceAddress);
        }

        public RfRequest RecieveResponsesWithoutLen(string deviceAddress)
        {
            lock (sync)
            {
                RfRequest request;
                Requests.TryGetValue(deviceAddress, out request);
                Log("RecieveResponses " + deviceAddress + " -> " + (request == null ? "nothing sent" : "request " + request.Id + " " + (request.MainPacket ?? "no answer")));
                return request;
            }
        }

        public void FinishReadProcess(string logicalDeviceNameAscii)
        {
            Log("FinishReadProcess " + logicalDeviceNameAscii);
        }

        // Operations the head-end never calls.
        public bool StartListenForRF() { throw new NotSupportedException(); }
        public int KickListeners() { throw new NotSupportedException(); }
        public string UnregisterOrResetMeters(List<string> devIdList, List<string> sfList, int unregisterTime, byte sendByte, bool aliveMeter, int interval) { throw new NotSupportedException(); }
        public string RegisterMeter(List<string> devIdList, List<string> sfList, int? sendPeriodIn6Minute, int? rfFrequencyTag_Id, int? unregisterdTimeIn6Minute, int? numberOfAllowedError, bool aliveMeter, int interval) { throw new NotSupportedException(); }
        public void RefrshAllConfig() { throw new NotSupportedException(); }
        public string FrimwareUpgrade(List<string> oldDevIdList, List<string> newDevIdList, List<string> logicalDevIdList, List<string> sfList, bool aliveMeter, int interval) { throw new NotSupportedException(); }
        public string UnregisterAllMeterAndKickListeners(int unregisterTime, byte sendByte) { throw new NotSupportedException(); }
        public string FrimwareUpgradeModule(List<string> oldDevIdList, List<string> newDevIdList, List<string> logicalDevIdList, List<string> sfList, string fileName, string blockSize, bool isClassC, byte frimwareUpgradeByte, string frimwareUpgradeStr, bool aliveMeter, int interval) { throw new NotSupportedException(); }
        public string ChangeFbBlockSize(int blockSize, string sf) { throw new NotSupportedException(); }
        public string SaveRegisterConfig(List<string> sfList, int? sendPeriodIn6Minute, int? unregisterdTimeIn6Minute, int? numberOfAllowedError) { throw new NotSupportedException(); }
        public string GetFirmwareUpgradeModukeLog() { throw new NotSupportedException(); }
        public string ClearFirmwareUpgradeModuleLog() { throw new NotSupportedException(); }

        // The Async twins share their sync operation's Action, so the dispatcher calls the sync one.
        public Task<bool> SendRequestAsync(string Packet, string deviceAddress) { return Task.FromResult(SendRequest(Packet, deviceAddress)); }
        public Task<RfRequest> RecieveResponsesAsync(int len, string deviceAddress) { return Task.FromResult(RecieveResponses(len, deviceAddress)); }
        public Task<RfRequest> RecieveResponsesWithoutLenAsync(string deviceAddress) { return Task.FromResult(RecieveResponsesWithoutLen(deviceAddress)); }
        public Task FinishReadProcessAsync(string logicalDeviceNameAscii) { FinishReadProcess(logicalDeviceNameAscii); return Task.CompletedTask; }
        public Task<bool> StartListenForRFAsync() { throw new NotSupportedException(); }
        public Task<int> KickListenersAsync() { throw new NotSupportedException(); }
        public Task<string> UnregisterOrResetMetersAsync(List<string> devIdList, List<string> sfList, int unregisterTime, byte sendByte, bool aliveMeter, int interval) { throw new NotSupportedException(); }
        public Task<string> RegisterMeterAsync(List<string> devIdList, List<string> sfList, int? sendPeriodIn6Minute, int? rfFrequencyTag_Id, int? unregisterdTimeIn6Minute, int? numberOfAllowedError, bool aliveMeter, int interval) { throw new NotSupportedException(); }
        public Task RefrshAllConfigAsync() { throw new NotSupportedException(); }
        public Task<string> FrimwareUpgradeAsync(List<string> oldDevIdList, List<string> newDevIdList, List<string> logicalDevIdList, List<string> sfList, bool aliveMeter, int interval) { throw new NotSupportedException(); }
        public Task<string> UnregisterAllMeterAndKickListenersAsync(int unregisterTime, byte sendByte) { throw new NotSupportedException(); }
        public Task<string> FrimwareUpgradeModuleAsync(List<string> oldDevIdList, List<string> newDevIdList, List<string> logicalDevIdList, List<string> sfList, string fileName, string blockSize, bool isClassC, byte frimwareUpgradeByte, string frimwareUpgradeStr, bool aliveMeter, int interval) { throw new NotSupportedException(); }
        public Task<string> ChangeFbBlockSizeAsync(int blockSize, string sf) { throw new NotSupportedException(); }
        public Task<string> SaveRegisterConfigAsync(List<string> sfList, int? sendPeriodIn6Minute, int? unregisterdTimeIn6Minute, int? numberOfAllowedError) { throw new NotSupportedException(); }
        public Task<string> GetFirmwareUpgradeModukeLogAsync() { throw new NotSupportedException(); }
        public Task<string> ClearFirmwareUpgradeModuleLogAsync() { throw new NotSupportedException(); }
    }
}
