/*
 * Data contract that carries a meter with its calendar, day, season, week and special-day tables,
 * a script table holding tariff names, and a choice of active or passive.
 */
using System.Runtime.Serialization;

namespace Contracts {
	[DataContract]
    public class MeterTariffOutput {
        public enum ActiveOrPassive {
            [EnumMember]
            Active,
            [EnumMember]
            Passive
        }

		[DataMember]
		public Meter meter { get; set; }

		[DataMember]
		public CalendarOutput calender { get; set; }

		[DataMember]
		public DayProfileTableOutput DaysTable { get; set; }

		[DataMember]
		public SeasonProfileOutput SeasonsTable { get; set; }

		[DataMember]
		public SpecDayEntriesOutput SpecialDays { get; set; }

		[DataMember]
		public WeekProfileTableOutput WeeksTable { get; set; }

        [DataMember]
        public ActiveOrPassive activeOrPassive { get; set; }

        [DataMember]
        public ScriptTableOutput scriptTableAndTariffNames { get; set; }

    }

}
