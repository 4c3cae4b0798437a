namespace Contracts
{
    /// <summary>
    /// One week: its name plus the day_id of the day profile each weekday runs.
    /// </summary>
    public class WeekProfile
    {
        public string week_profile_name { get; set; }
        public byte monday { get; set; }
        public byte tuesday { get; set; }
        public byte wednesday { get; set; }
        public byte thursday { get; set; }
        public byte friday { get; set; }
        public byte saturday { get; set; }
        public byte sunday { get; set; }
    }
}
