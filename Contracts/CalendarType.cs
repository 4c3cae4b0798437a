using System.Runtime.Serialization;

namespace Contracts
{
    /// <summary>
    /// The calendar a meter or dcu keeps its dates in. Gregorian and English both number the week
    /// from Monday = 1; Jalali and every other value from Saturday = 1. CALENDAR picks the calendar
    /// activation date over the special-day one when the passive calendar is activated.
    /// </summary>
    [DataContract]
    public enum CalendarType
    {
        [EnumMember]
        Gregorian,
        [EnumMember]
        Jalali,
        [EnumMember]
        English,
        [EnumMember]
        CALENDAR
    }
}
