/*
 * Concentrator wrapping an existing meter as DcItself, with its child meter list left null.
 */
using DALRETEC.Atomic.Core.HeadEndModels.Meter;

namespace DALRETEC.Atomic.Core.HeadEndModels.Dcus
{
    public class DigitalDcu : DlmsCosemDataConcentrator
    {
        public DigitalDcu(DlmsCosemMeter DcItself) : base(DcItself, null)
        {
        }
    }
}
