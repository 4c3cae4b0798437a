/*
 * One season entry: profile name, HE_DatetimeWildCarded start and week name. The constructor
 * creates season_start, so it is not null right after construction.
 */
namespace Contracts {
    public class Season {
        public const uint SEASON_FIELD_COUNT = 3;
        
        public string season_profile_name {
            get; set;
        }

        public HE_DatetimeWildCarded season_start {
            get; set; 
        }

        public string week_name {
            get; set;
        }

        public Season() {
            this.season_start = new HE_DatetimeWildCarded();
        }
    }
}
