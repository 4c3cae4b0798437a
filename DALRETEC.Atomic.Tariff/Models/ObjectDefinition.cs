/*
 * Holds a class id and a logical name, plus an Index that can be set only inside this assembly.
 */
using System;

namespace DALRETEC.Atomic.Tariff.Models
{
    public class ObjectDefinition
    {
        public ulong ClassId { get; set; }
        public string LogicalName { get; set; }
        internal byte Index { get; set; }
    }
}
