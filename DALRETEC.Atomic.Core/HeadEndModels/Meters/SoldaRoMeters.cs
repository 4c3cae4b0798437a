/*
 * Keeps one process-wide list of OldHxeMeter objects behind an eagerly created singleton, guarding
 * additions and removals with lockSoldaRoMeters. The first add also starts a SoldaRoHeartBitEngine
 * and sets a flag, so subsequent adds skip starting it.
 */
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren;
using DALRETEC.Atomic.Core.HeartBitEngines;
using System;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meters
{
    public class SoldaRoMeters
    {
        public List<OldHxeMeter> oldHxeMeters { get; set; }

        private static SoldaRoMeters _instance = new SoldaRoMeters();

        private SoldaRoMeters()
        {
            this.oldHxeMeters = new List<OldHxeMeter>();
        }

        public static SoldaRoMeters instance
        {
            get
            {
                return _instance;
            }
        }

        public object lockSoldaRoMeters = new object();
        private bool soldaRoEngineStarted = false;

        public virtual void add(OldHxeMeter oldHxeMeter)
        {

            // The lock guards the list, so hold lockSoldaRoMeters when iterating oldHxeMeters
            // from outside.
            lock (lockSoldaRoMeters)
            {
                this.oldHxeMeters.Add(oldHxeMeter);
            }
            if (!soldaRoEngineStarted)
            {
                new SoldaRoHeartBitEngine().start();
                soldaRoEngineStarted = true;
            }

        }

        public virtual void remove(OldHxeMeter oldHxeMeter)
        {
            lock (lockSoldaRoMeters)
            {
                // Removing a meter that is not listed does nothing. Remove takes only the first
                // equal entry, so a meter added twice needs two calls.
                if (this.oldHxeMeters.Contains(oldHxeMeter))
                {
                    this.oldHxeMeters.Remove(oldHxeMeter);
                }
            }
        }

    }
}
