/*
 * Keeps a second process-wide registry of connected meters, held as a plain List guarded by
 * lockMeters, which can hold several meters with the same name as well as null entries. Updates
 * remove and dispose entries matching a meter's DeviceName, then append the meter unless
 * killServer is set. Lookups scan from the end of the list, so the most recently added match wins,
 * and the scan drops null entries and entries without a LogicalDeviceName as it meets them. Most
 * failures are swallowed, logged to debug files, or sent to the master service error log. Callers
 * get null or an unchanged list rather than an exception.
 */
using Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Common.LockingClasses;
using System.Diagnostics;


namespace Hes.Models
{
    public class ConnectedMetersList
    {
        /// <summary>
        /// Hold the connected devices list.
        /// </summary>
        public List<BaseMeter> Meters;

        private static readonly ConnectedMetersList _instance = new ConnectedMetersList();
        public static ConnectedMetersList Instance
        {
            get
            {
                return _instance;
            }
        }

        public object lockMeters = new object();

        private ConnectedMetersList()
        {
            // The 100000 only preallocates capacity; the list still grows past it.
            Meters = new List<BaseMeter>(100000);
            
        }
        public List<BaseMeter> getMeters()
        {
            // The lock covers only the read of the reference, not later use of the list by the
            // caller.
            lock (lockMeters)
            {
                return Meters;
            }
            
        }
        /// <summary>
        /// Updates the list of connected devices 
        /// </summary>
        /// <param name="meter"></param>
        /// <param name="killServer"></param>
        public static void UpdateTheConnectedMeters(BaseMeter meter, bool killServer)
        {         
            // A null meter is only logged here. The removal step below then matches no entry by
            // name and only removes null entries.
            if(meter == null)
            {
                StackTrace stackTrace = new StackTrace();
                string dfs = string.Format(" We have a null meter in UpdateTheConnectedMeters ");
                DebugFileLogger dflm = new DebugFileLogger();
                dflm.logFilePath = "null in UpdateTheConnectedMeters";
                dflm.writeEntry(dfs);
            }
            // Entries sharing the meter's DeviceName are removed and disposed, including this
            // meter itself if it is already listed, before it is appended again.
            RemoveTheDiconnectedMeterSockets(meter);
            if (!killServer)
            {
                AddMeter(meter);
            }
        }
        public static void UpdateTheConnectedMeters<T>(List<T> meters, bool killServer) where T: BaseMeter
        {
         
            // Every listed entry whose name matches any input name is removed first; AddRangeMeter
            // then appends all inputs, including ones that were not listed before.
            RemoveTheDiconnectedMeterSockets<T>(meters);
            if (!killServer)
            {
                AddRangeMeter<T>(meters);
            }
        }
        private static void AddRangeMeter<T>(List<T> meters) where T:BaseMeter
        {
            try
            {
                lock (ConnectedMetersList._instance.lockMeters)
                {
                    // No null or duplicate check is made, and any exception here is ignored.
                    _instance.Meters.AddRange(meters);
                }
            }
            catch (Exception ex)
            {

            }
        }





        public static BaseMeter GetMeter(Meter m)
        {
            try
            {
                 // A null m throws NullReferenceException, which the catch turns into null;
                 // getByName itself also returns null on its own failures.
                 return  getByName(m.Name);
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Remove Disconnected Meter From The List.
        /// </summary>
        /// <param name="meter"></param>
        static void RemoveTheDiconnectedMeterSockets(BaseMeter meter)
        {
            lock (ConnectedMetersList._instance.lockMeters)
            {
                try
                {
                        int count = 0;
                        // Dispose runs inside the RemoveAll predicate, so a throwing Dispose stops
                        // RemoveAll and the catch below logs it; count records the position
                        // reached, for the log text.
                        _instance.Meters.RemoveAll(m => {

                            count++;
                            if (m == null)
                            {
                                StackTrace stackTrace = new StackTrace();
                                StringBuilder sb = new StringBuilder();
                                sb.Append(meter == null ? "Inputmeter is null" : "Inputmeter is not null");
                                string dfs = string.Format(" We have a null meter in RemoveTheDiconnectedMeterSockets {0}th of count = {1}", count, _instance.Meters.Count().ToString() + stackTrace.ToString() + sb.ToString());
                                DebugFileLogger dflm = new DebugFileLogger();
                                dflm.logFilePath = "null in RemoveTheDiconnectedMeterSockets";
                                dflm.writeEntry(dfs);

                                // Null entries are removed on every call, whatever meter was
                                // passed in.
                                return true;
                            }
                            else if (meter != null && meter.LogicalDeviceName != null && m.LogicalDeviceName != null && m.LogicalDeviceName.DeviceName == meter.LogicalDeviceName.DeviceName)
                            {
                                m.Dispose();
                                // Every entry with the same DeviceName is disposed and removed,
                                // not just the first one, and not only the same object.
                                return true;
                            }
                            else return false; });
                }
                catch (Exception ex)
                {
                    // The log text joins the messages of up to two levels of inner exceptions,
                    // with empty strings where a level is missing.
                    string m = ex.InnerException == null ? string.Empty : ex.InnerException.Message;
                    string i = ex.InnerException == null ? string.Empty : ex.InnerException.InnerException == null ? string.Empty : ex.InnerException.InnerException.Message;
                    string main = " Exception in RemoveTheDiconnectedMeterSockets " + ex.Message + "---" + m + "---" + i + "--- Stack Trace" + ex.StackTrace;
                    DebugFileLogger dfm = new DebugFileLogger();
                    dfm.logFilePath = "RemoveTheDiconnectedMeterSockets";
                    dfm.writeEntry(main);
                }
                
            }
        }

        private static void RemoveTheDiconnectedMeterSockets<T>(List<T> meters) where T: BaseMeter
        {
            lock (ConnectedMetersList._instance.lockMeters)
            {
                try
                {
                    // The input names are rebuilt for each listed entry, so 1000 entries and 3
                    // inputs make 1000 passes over 3 names. A null LogicalDeviceName on either
                    // side throws during ToList, before anything is removed.
                    List<BaseMeter> fmeters = _instance.Meters.Where(p => meters.Select(m => m.LogicalDeviceName.DeviceName).Contains(p.LogicalDeviceName.DeviceName)).ToList();
                    if (fmeters.Any())
                    {
                        
                        // The loop runs over the matched entries, not over Meters, so Remove on
                        // Meters does not disturb the enumeration.
                        foreach (var m in fmeters.ToList())
                        {
                            m.Dispose();
                            _instance.Meters.Remove(m);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // This path reports to the master service error log, not to a debug file like
                    // the single-meter version.
                    DALRETEC.Atomic.Common.ServiceClients.MasterServices _ms = new DALRETEC.Atomic.Common.ServiceClients.MasterServices();
                    _ms.MasterService.CreateErrorLog("RemoveTheDiconnectedMeterSockets ", ex.Message + " " + ex.StackTrace);
                }
            }
        }



        public static BaseMeter DisposeAndremoveTheDiconnectedMeter(BaseMeter meter)
        {
            lock (ConnectedMetersList._instance.lockMeters)
            {
                try
                {
                    // The input is flagged as not alive before any lookup, even if it is not in
                    // the list. A null meter throws here, is logged, and null is returned.
                    meter.isMeterAlive = false;
                    if (meter.LogicalDeviceName == null || meter.LogicalDeviceName.DeviceName == null)
                    {
                        // A meter without a name is only disposed; the list is left unchanged.
                        meter.Dispose();
                        return meter;
                    }
                    // An exact reference match comes first, so a newer meter registered under the
                    // same name is kept. The name match below is used only when this instance is
                    // not in the list, and only takes entries that are no longer alive.
                    List<BaseMeter> fmeters = _instance.Meters.FindAll(p => ReferenceEquals(p, meter));
                    if (fmeters.Any())
                    {
                        // Remove drops one matching occurrence per call, so a meter added twice
                        // yields two matches and two Remove calls, and it is disposed twice.
                        for (int i = fmeters.Count - 1; i > -1; i--)
                        {
                            _instance.Meters.Remove(fmeters[i]);
                            fmeters[i].Dispose();
                            fmeters[i].isMeterAlive = false;
                        }
                    }
                    else
                    {
                        // An entry with a null LogicalDeviceName makes this query throw; the catch
                        // logs it and nothing is removed on this path.
                        List<BaseMeter> bfmeters = _instance.Meters.Where(p => p.isMeterAlive == false && p.LogicalDeviceName.DeviceName == meter.LogicalDeviceName.DeviceName).ToList();
                        for (int i = bfmeters.Count - 1; i > -1; i--)
                        {
                            _instance.Meters.Remove(bfmeters[i]);
                            bfmeters[i].Dispose();
                            bfmeters[i].isMeterAlive = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    string m = ex.InnerException == null ? string.Empty : ex.InnerException.Message;
                    string i = ex.InnerException == null ? string.Empty : ex.InnerException.InnerException == null ? string.Empty : ex.InnerException.InnerException.Message;
                    string main = " Exception in DisposeAndremoveTheDiconnectedMeter " + ex.Message + "---" + m + "---" + i + "--- Stack Trace" + ex.StackTrace;
                    DebugFileLogger dfm = new DebugFileLogger();
                    dfm.logFilePath = "DisposeAndremoveTheDiconnectedMeter";
                    dfm.writeEntry(main);
                }
                // The input is always returned, whether or not anything was removed, unlike
                // ConnectedMeters, which returns null when nothing was removed.
                return meter;
            }
        }
        public static void RemoveAllMeters()
        {
            lock (ConnectedMetersList._instance.lockMeters)
            {
                try
                {
                    // Works over a snapshot. The first entry named "A" removes every entry named
                    // "A"; later snapshot entries named "A" then find no match and are disposed
                    // again in the else branch.
                    List<BaseMeter> meters = _instance.Meters.ToList();
                    foreach (var meter in meters)
                    {
                        List<BaseMeter> fmeters = _instance.Meters.Where(p => p.LogicalDeviceName.DeviceName == meter.LogicalDeviceName.DeviceName).ToList();
                        if (fmeters.Any())
                        {
                            foreach (var m in fmeters.ToList())
                            {
                                m.Dispose();
                                _instance.Meters.Remove(m);
                            }
                        }
                        else
                        {
                            meter.Dispose();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On any failure the list is replaced with a new empty one, and entries not
                    // yet disposed are dropped without Dispose. Locking still works afterwards
                    // because lockMeters is a separate object.
                    _instance.Meters = new List<BaseMeter>(100000);
                }
            }
        }


        public static void AddMeter(BaseMeter meter)
        {
            lock (ConnectedMetersList._instance.lockMeters)
            {
                try
                {
                    // A null meter is logged and then added like any other entry; getByName
                    // removes it later when it reaches it.
                    if (meter == null)
                    {
                        string dfs = string.Format(" a null meter addded");
                        DebugFileLogger dflm = new DebugFileLogger();
                        dflm.logFilePath = "null in AddMeter";
                        dflm.writeEntry(dfs);
                    }
                    // There is no duplicate check, so a second meter with the same name sits
                    // beside the first, and getByName finds the later one first because it scans
                    // from the end.
                    _instance.Meters.Add(meter);
                }
                catch (Exception e)
                {

                }
            }
        }

      

        public static BaseMeter getByName(string meterName)
        {
            try
            {
                System.Diagnostics.Stopwatch timerw = new System.Diagnostics.Stopwatch();
                timerw.Start();
                try
                {
                    BaseMeter meter = null;
                    lock (ConnectedMetersList._instance.lockMeters)
                    {
                        // The scan goes from the end, so RemoveAt(i) only shifts entries already
                        // visited, and the most recently added meter with the name is the one
                        // returned.
                        for (int i = _instance.Meters.Count - 1; i > -1; i--)
                        {
                            // A null entry is logged together with every named device in the list,
                            // then removed before the scan goes on.
                            if (_instance.Meters[i] == null)
                            {
                                StackTrace stackTrace = new StackTrace();
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine(string.Format(" Meter is Null in getByName(string meterName)  meter name {0} {1}th of count = {2}", meterName, i, _instance.Meters.Count().ToString() + stackTrace.ToString()));
                                for (int j = 0; j < _instance.Meters.Count; j++)
                                {
                                    if (_instance.Meters[j] != null && _instance.Meters[j].LogicalDeviceName != null)
                                    {
                                        sb.AppendLine(string.Format(" Device name: {0} ", _instance.Meters[j].LogicalDeviceName.DeviceName));
                                    }

                                }
                                if (_instance.Meters[i] == null)
                                {
                                    sb.AppendLine(string.Format(" Meter is Null in getByName(string meterName) meter name {0} {1}th of count = {2}", meterName, i, _instance.Meters.Count().ToString() + stackTrace.ToString()));
                                }
                                DebugFileLogger dflm = new DebugFileLogger();
                                dflm.logFilePath = "null in getByName_string_meterName";
                                dflm.writeEntry(sb.ToString());
                                _instance.Meters.RemoveAt(i);

                            }
                            else if (_instance.Meters[i].LogicalDeviceName == null)
                            {
                                StackTrace stackTrace = new StackTrace();
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine(string.Format(" LogicalDeviceName is Null. in getByName(string meterName) meter name {0} {1}th of count = {2}", meterName, i, _instance.Meters.Count().ToString() + stackTrace.ToString()));
                                for (int j = 0; j < _instance.Meters.Count; j++)
                                {
                                    if (_instance.Meters[j] != null && _instance.Meters[j].LogicalDeviceName != null)
                                        sb.AppendLine(string.Format(" Device name: {0} ", _instance.Meters[j].LogicalDeviceName.DeviceName));
                                }
                                if (_instance.Meters[i].LogicalDeviceName == null)
                                {
                                    sb.AppendLine(string.Format(" LogicalDeviceName is Null. in getByName(string meterName) meter name {0} {1}th of count = {2}", meterName, i, _instance.Meters.Count().ToString() + stackTrace.ToString()));
                                }
                                DebugFileLogger dflm = new DebugFileLogger();
                                dflm.logFilePath = "null in getByName_string_meterName";
                                dflm.writeEntry(sb.ToString());
                                _instance.Meters.RemoveAt(i);
                            }
                            else if (_instance.Meters[i] != null && _instance.Meters[i].LogicalDeviceName != null)
                            {
                                // The first match found from the end ends the scan, so entries
                                // before it are not checked for nulls on this call.
                                if (_instance.Meters[i].LogicalDeviceName.DeviceName == meterName)
                                {
                                    meter = _instance.Meters[i];
                                    break;
                                }
                            }

                        }
                    }

                    return meter;
                }
                catch (Exception ex)
                {
                    DebugFileLogger.instance.writeEntry("Exception in a meter is null --Exception Message: " + ex.Message + " --Stack Trace: " + ex.StackTrace);

                    // The rethrow reaches the outer catch, which returns null, so callers see null
                    // both when the name is absent and when the lookup failed.
                    throw;
                }
                finally
                {
                    // The time measured includes waiting for lockMeters; only calls taking longer
                    // than 10000 ms are logged.
                    if (timerw.ElapsedMilliseconds > 10000)
                    {
                        DebugFileLogger dflm = new DebugFileLogger();
                        dflm.logFilePath = "getByNameDuration";
                        dflm.writeEntry(timerw.ElapsedMilliseconds.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
