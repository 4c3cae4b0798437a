/*
 * One special day entry: a ushort index, an HE_Date date and a byte day_id. The constructor
 * creates specialday_date, so it is not null after construction.
 */
namespace Contracts {
    public class SpecDayEntry {
        public const uint SPEC_DAY_ENTRY_COUNT_FIELD = 3;
        
        public ushort index {
            get; set;
        }

        public HE_Date specialday_date {
            get; set;
        }

        public byte day_id {
            get; set;
        }

        public SpecDayEntry() {
            this.specialday_date = new HE_Date();
        }

    }
}
