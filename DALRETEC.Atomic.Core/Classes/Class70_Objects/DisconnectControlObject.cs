/*
 * Gives the class 70 descriptions one fixed instance id in place of the base's throwing one.
 */
namespace DALRETEC.Atomic.Core.Classes.Class70_Objects
{
    public class DisconnectControlObject : Class70_DisconnectControl
    {
        public override string instanceId => "000060030aff";
    }
}
