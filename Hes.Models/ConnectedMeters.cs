/*
 * Keeps a single process-wide registry of connected meters, keyed by LogicalDeviceName.DeviceName
 * in a ConcurrentDictionary, so each name maps to at most one meter. Static methods add, look up,
 * and remove entries, and a removed meter is disposed. Updating a meter removes whatever entry is
 * stored under its name and then adds the meter again unless killServer is set. Failures are
 * written to a debug file log rather than thrown. Only RemoveAllMeters takes lockMeters; the other
 * operations rely on the dictionary's own atomic TryAdd, TryRemove and TryGetValue calls.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Collections.Generic;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Common.LockingClasses;
using System.Net.Sockets;
using Hes.Models.ConnectedMetersModels;

namespace Hes.Models
{
    public class ConnectedMeters : IConnectedMeters
    {
        /// <summary>
        /// Static initializers run in textual order, so the private constructor runs here and also
        /// assigns the static dfl before any static method can log through it.
        /// </summary>
        private static readonly ConnectedMeters _instance = new ConnectedMeters();

        private static DebugFileLogger dfl;

        public static ConnectedMeters Instance { get { return _instance; } }

        /// <summary>
        /// Key is the meter's DeviceName, compared with the default ordinal, case-sensitive string
        /// comparer.
        /// </summary>
        public ConcurrentDictionary<string, BaseMeter> Meters;

        public object lockMeters = new object();


        private ConnectedMeters()
        {
            Meters = new ConcurrentDictionary<string, BaseMeter>();
            dfl = new DebugFileLogger();
            dfl.logFilePath = "ConnectedMetersConDic";
        }
  
        public List<BaseMeter> getMeters()
        {
            // Returns a snapshot copy, so later adds or removals do not change the returned list.
            return Meters.Values.ToList();
        }

        /// <summary>
        /// With no predicate every key is returned; otherwise only names whose meter satisfies it.
        /// </summary>
        public List<string> getMetersName(System.Func<BaseMeter, bool> perdicate = null)
        {
            if (perdicate == null)
            {
                return Meters.Keys.ToList();
            }
            else return Meters.Where(m => perdicate(m.Value)).Select(m => m.Key).ToList();
        }
        public static void UpdateTheConnectedMeters(BaseMeter meter, bool killServer)
        {
            // Whatever entry is stored under the name is removed and disposed first, whichever
            // object it is, so the TryAdd that follows does not fail on a duplicate key.
            RemoveTheDiconnectedMeterSockets(meter);
            if (!killServer)
            {
                AddMeter(meter);
            }
        }

        public static void AddMeter(BaseMeter meter)
        {
            try
            {
                if (meter != null)
                {
                    if (meter.LogicalDeviceName != null && !string.IsNullOrEmpty(meter.LogicalDeviceName.DeviceName))
                    {
                        // TryAdd returns false when the name is already taken; the existing entry
                        // then stays and the failure is only logged.
                        var res = Instance.Meters.TryAdd(meter.LogicalDeviceName.DeviceName, meter);
                        if (!res)
                        {
                            dfl.writeEntry("Add Problem");
                            dfl.writeEntry(meter.LogicalDeviceName.DeviceName);
                        }
                    }
                    else
                    {
                        dfl.writeEntry("meter has not logical name");
                        // This exception is caught by the catch below and logged, so callers never
                        // see it.
                        throw new System.Exception("meter has not logical name");
                    }
                }
            }
            catch (System.Exception e)
            {
                dfl.writeEntry(e.Message.ToString());
            }
        }
    
        public static void RemoveTheDiconnectedMeterSockets(BaseMeter meter)
        {
            if (meter != null)
            {
                try
                {
                    if (meter.LogicalDeviceName != null && !string.IsNullOrEmpty(meter.LogicalDeviceName.DeviceName))
                    {
                        BaseMeter m;
                        // Removal is by name alone, so it takes the stored entry even when it is a
                        // different object from the argument.
                        var res = Instance.Meters.TryRemove(meter.LogicalDeviceName.DeviceName, out m);
                        if (res)
                        {
                            try
                            {
                                // A Dispose failure is logged; the entry stays removed from the
                                // dictionary.
                                m.Dispose();
                            }
                            catch (System.Exception e)
                            {
                                dfl.writeEntry("Dispose meter error");
                                dfl.writeEntry(meter.LogicalDeviceName.DeviceName);
                                dfl.writeEntry(e.Message);
                            }
                        }
                        else
                        {
                            dfl.writeEntry("RemoveTheDiconnectedMeterSockets Remove Problem");
                            dfl.writeEntry(meter.LogicalDeviceName.DeviceName);
                        }
                    }
                    else
                    {
                        dfl.writeEntry("meter has not logical name");
                        throw new System.Exception("meter has not logical name");
                    }
                }
                catch (System.Exception e)
                {
                    var message = e.Message.ToString();
                    dfl.writeEntry(message);
                }
            }
        }

        /// <summary>
        /// Applies the single-meter removal to each item in turn, so one bad item is logged and
        /// does not stop the rest.
        /// </summary>
        public static void RemoveTheDiconnectedMeterSockets<T>(List<T> meters) where T : BaseMeter
        {
            foreach (var meter in meters)
            {
                RemoveTheDiconnectedMeterSockets(meter);
            }
        }

        /// <summary>
        /// Each meter is removed and re-added one at a time, not as a batch.
        /// </summary>
        public static void UpdateTheConnectedMeters<T>(List<T> meters, bool killServer) where T : BaseMeter
        {
            foreach (var meter in meters)
            {
                UpdateTheConnectedMeters(meter, killServer);
            }
        }
        /// <summary>
        /// Instance method, but it writes to the shared singleton through the static AddMeter.
        /// </summary>
        public void AddRangeMeter<T>(List<T> meters) where T : BaseMeter
        {
            foreach (var meter in meters)
            {
                AddMeter(meter);
            }
        }

        public static BaseMeter GetMeter(Contracts.Meter m)
        {
            if (m == null)
            {
                return null;
            }
            else
            {
                BaseMeter meter;
                // A null Name makes TryGetValue throw ArgumentNullException, which is not caught
                // here.
                var res = Instance.Meters.TryGetValue(m.Name, out meter);
                if (res)
                {
                    return meter;
                }
                else
                { return null;}
            }
        }

        
        public static BaseMeter DisposeAndremoveTheDiconnectedMeter(BaseMeter meter)
        {
            if (meter == null)
            {
                return null ;
            }

            if (meter.LogicalDeviceName != null && !string.IsNullOrEmpty(meter.LogicalDeviceName.DeviceName))
            {
                // Removes only when the entry under this name is the argument itself, so a newer
                // meter registered under the same name stays in place.
                var res = ((ICollection<KeyValuePair<string, BaseMeter>>)Instance.Meters).Remove(new KeyValuePair<string, BaseMeter>(meter.LogicalDeviceName.DeviceName, meter));
                if (res)
                {
                    // Only the caller's own instance reaches this point, so it is disposed and
                    // then flagged as no longer alive.
                    meter.Dispose();
                    meter.isMeterAlive = false;
                    return meter;
                }
                else
                {
                    BaseMeter cmeter1 = null;
                    // When removal failed, a log entry is written only if some other meter now
                    // holds the name; if the name is absent, null is returned without logging.
                    if (Instance.Meters.TryGetValue(meter.LogicalDeviceName.DeviceName, out cmeter1))
                    {
                        dfl.writeEntry("DisposeAndremoveTheDiconnectedMeter Remove Problem");
                        dfl.writeEntry(meter.LogicalDeviceName.DeviceName);
                    }
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        


        public static void RemoveAllMeters()
        {
            // The lock only keeps RemoveAllMeters calls from overlapping; adds and removals
            // elsewhere do not take it. The loop runs over a snapshot.
            lock (Instance.lockMeters)
            {
                var meters = Instance.Meters.ToList();
                foreach (var meter in meters)
                {
                    BaseMeter m;
                    var res = Instance.Meters.TryRemove(meter.Key, out m);
                    if (res)
                    {
                        m.Dispose();
                    }
                    // meter.Value is disposed whether or not TryRemove succeeded; when it did
                    // succeed, m is normally that same object, so Dispose implementations meet
                    // repeat calls.
                    meter.Value.Dispose();
                }
            }
        }

        public static BaseMeter getByName(string meterName)
        {
            BaseMeter meter;
            // A null meterName makes TryGetValue throw ArgumentNullException; a missing name
            // returns null.
            var res = Instance.Meters.TryGetValue(meterName, out meter);
            if (res)
            {
                return meter;
            }
            else
            {
                return null;
            }
        }
    }
}
