using DALRETEC.Atomic.Core.HeadEndModels.Meter;

namespace DALRETEC.Atomic.Core.StateMachine
{
    /// <summary>
    /// این کلاس به وضعیت هایی که کنتور مورد نظر ما شناسایی شده نیاز است
    /// </summary>
    public abstract class DlmsStateFoundMeter : DlmsState
    {
        /// <summary>
        /// This may be null. Some derived states check it before use.
        /// </summary>
        public DlmsCosemMeter meterParent { get; set; }

        public DlmsStateFoundMeter(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent) : base(hemeterReadings)
        {
            this.meterParent = meterParent;
        }
    }
}
