/*
 * Holds the outcome of an attempt to set up a meter association: one of five result values and a
 * free-text message.
 */
namespace DALRETEC.Atomic.Core.HeadEndModels.Meter
{
    public class AssociationResult
    {
        public MeterAssociationResult result { get; set; }
        public string message { get; set; }

        public enum MeterAssociationResult
        {
            Accepted, RejectedByMeter, FailedToMakeAssociation, RejectedByHe, NotCompleted
        }
    }
}
