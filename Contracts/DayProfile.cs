/*
 * Models a day profile as an id plus an ordered list of actions. Each action names a script by
 * logical name and has a start time and a selector. Both action constructors create the start
 * time, and the profile creates its list, so none starts null.
 */
using System.Collections.Generic;

namespace Contracts
{
    public class DayProfile
    {
        public byte day_id { get; set; } //3
        public List<DayProfileAction> day_schedule{ get; set; } //4

        /// <summary>
        /// Matches the two properties, day_id and day_schedule.
        /// </summary>
        public const uint DAY_PROFILE_FIELD_COUNT = 2;

        public DayProfile() {
            day_schedule = new List<DayProfileAction>();
        }
    }
    public class DayProfileAction
    {
        public string script_logical_name;
        public HE_Time start_time{ get; set; } //4 
        public ushort script_selector{ get; set; } //3

        /// <summary>
        /// Matches the three members script_logical_name, start_time and script_selector.
        /// </summary>
        public const uint DAY_PROFILE_ACTION_FIELD_COUNT = 3;

        public DayProfileAction(string script_logical_name)
        {
            this.script_logical_name = script_logical_name;
            start_time = new HE_Time();
        }
        /// <summary>
        /// script_logical_name stays null with this constructor.
        /// </summary>
        public DayProfileAction()
        {
            start_time = new HE_Time();
        }

    }
}
