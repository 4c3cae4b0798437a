/*
 * Names the kinds of APDU exchange, from making and releasing an association to get, set and
 * action.
 */
namespace DALRETEC.Atomic.Core.CosemApdus
{
    public enum ApduType
    {
        MakingAssociation,
        ReleasingAssociation,
        Initiation,
        Reading,
        Writing,
        Getting,
        Setting,
        Action,
        Others,
    }
}
