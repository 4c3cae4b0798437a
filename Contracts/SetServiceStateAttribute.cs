using System;

namespace Contracts
{
    /// <summary>
    /// Names, for display, the part of a value that a setter method sets.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SetServiceStateAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
