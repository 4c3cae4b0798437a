/*
 * Contract for a registry of meters: listing them, listing their names optionally filtered by a
 * predicate, and adding meters in bulk.
 */
using System;
using System.Collections.Generic;

namespace Hes.Models.ConnectedMetersModels
{
    public interface IConnectedMeters
    {
        List<BaseMeter> getMeters();
        List<string> getMetersName(Func<BaseMeter, bool> perdicate = null);
        void AddRangeMeter<T>(List<T> meters) where T: BaseMeter;
    }
}
