/*
 * Runs an endless heartbeat loop over the shared list of old Hxe meters held by SoldaRoMeters.
 * Each pass waits the configured interval, then takes the list under that object's lock. For every
 * meter that has pending data and no lockingClass, it reads the incoming bytes and then sends a
 * fixed byte sequence. Exceptions are swallowed for each meter and for each pass, so start never
 * returns.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren;
using DALRETEC.Atomic.Core.Model.BlueBookModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeartBitEngines
{
    public class SoldaRoHeartBitEngine
    {
        List<OldHxeMeter> oldHxeMeters;

        public async Task start()
        {
            while(true)
            {
                try
                {
                    // The configured value is in minutes. For example, 5 gives 5 × 60 × 1000 =
                    // 300000 ms between passes.
                    await Task.Delay(Common.ConfigurableConsts.SoldaRoHeartBitElaspsedTime * 60 * 1000);

                    lock (HeadEndModels.Meters.SoldaRoMeters.instance.lockSoldaRoMeters)
                    {
                        oldHxeMeters = HeadEndModels.Meters.SoldaRoMeters.instance.oldHxeMeters;
                    }

                    // The reference is read under the lock, but the iteration happens outside it.
                    // ToList iterates over a copy instead of the shared list.
                    foreach (var meter in oldHxeMeters.ToList())
                    {
                        try
                        {
                            // Pending bytes are read before the reply is sent.
                            if(meter.ConManager.isDataAvailabale() && meter.lockingClass == null)
                            {
                                await meter.receiveBytes();

                                await meter.sendBytes(Contracts.Utility.FillBytesByHexString("0001000100010001DA"));
                            }
                        }
                        catch(Exception)
                        {
                        }
                    }

                }
                catch(Exception)
                {
                }
            }
        }
    }
}
