/*
 * Background uploader that drains the shared MeterHexLogManager list to the logger service. After
 * each Consts.HexLogInterval, Start snapshots the current entries under the list lock and converts
 * them to LoggerService.MeterHex stamped with this machine's first IP. It sends them in one
 * LogMeterHexAsync call through a fresh LoggerServices built from ip, and removes the sent items
 * only after that call returns. After a failed round the entries stay in the list for the next
 * pass. Set ip before calling Start, and after it gives up call reset before starting again.
 */
using DALRETEC.Atomic.Common.ServiceClients;
using System;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Common.Logger
{
    public class MeterHexLogEngine
    {
        private MeterHexLogEngine()
        {
            reset();
        }

        public string ip {get;set;}

        public static MeterHexLogEngine Instance = new MeterHexLogEngine();
        public bool loggerIsNotAccessible;
        private int retry;
        private const int MAX_RETRY = 50;
        private LoggerServices service;
        /// <summary>
        /// Loops until more than MAX_RETRY consecutive failures have occurred, then sets
        /// loggerIsNotAccessible and returns; a successful send resets the counter.
        /// </summary>
        public async Task Start() 
        {
            while (true)
            {
                try
                {
                    await Task.Delay(Consts.HexLogInterval);
                    var meterHexs = new System.Collections.Generic.List<Models.MeterHex>();
                    // Count is read outside the lock and only the first len items are copied, so
                    // entries added after this point wait for the next round.
                    var len = MeterHexLogManager.Instance.MeterHexLogs.Count;
                    if (len == 0)
                    {
                        continue;
                    }
                    lock (MeterHexLogManager.Instance.MeterHexLogs)
                    {
                        // Copying by index keeps the order. The shared list is not cleared here,
                        // so the data survives a failed send.
                        for (int i = 0; i < len; i++)
                        {
                            meterHexs.Add(MeterHexLogManager.Instance.MeterHexLogs[i]);
                        }
                    }
                    var MasterInput = new System.Collections.Generic.List<LoggerService.MeterHex>();
                    string atomicIpAddrs = IpManipulations.Instance.FirstIpAddress;
                    for (int i = 0; i < meterHexs.Count; i++)
                    {
                        // A conversion error leaves that entry out of this batch, but its source
                        // item is still in meterHexs and is removed after a successful send.
                        try
                        {
                            var mh = new LoggerService.MeterHex();
                            mh.ApduType = meterHexs[i].ApduType;
                            mh.AtomicIpAddress = atomicIpAddrs;
                            mh.CipheredHex = meterHexs[i].CipheredHex;
                            mh.ClientToServer = meterHexs[i].ClientToServer;
                            mh.CosemLogicalDeviceName = meterHexs[i].CosemLogicalDeviceName;
                            mh.DateTime = meterHexs[i].dateTime;
                            mh.Hex = meterHexs[i].Hex;
                            // InvokeID is short?, and the cast to byte? in the default unchecked
                            // context keeps only the low 8 bits, e.g. 300 becomes 44.
                            mh.InvokeId = (byte?)meterHexs[i].InvokeID;
                            mh.MeterIpAddress = meterHexs[i].Ip;
                            MasterInput.Add(mh);
                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    // A new client is created and opened on each round. If the send throws, Close
                    // is skipped and the catch counts a failure.
                    service = new LoggerServices(ip);
                    service.Open();
                    await service.loggerService.LogMeterHexAsync(MasterInput);
                    service.Close();
                    retry = 0;

                    // Remove matches by reference, since MeterHex does not override Equals, so
                    // items appended during the send are left in place.
                    lock (MeterHexLogManager.Instance.MeterHexLogs)
                    {
                        for (int i = 0; i < meterHexs.Count; i++)
                        {
                            MeterHexLogManager.Instance.MeterHexLogs.Remove(meterHexs[i]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The catch also covers the delay, the copy and Open, so a failure in any of
                    // them counts. With MAX_RETRY at 50, the loop ends on the 51st failure in a
                    // row.
                    retry++;
                    if (retry > MAX_RETRY)
                    {
                        loggerIsNotAccessible = true;
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Clears the failure flag and the counter. The constructor calls it, and it is needed
        /// before Start can run again after giving up.
        /// </summary>
        public void reset()
        {
            loggerIsNotAccessible = false;
            retry = 0;
        }

    }

}
