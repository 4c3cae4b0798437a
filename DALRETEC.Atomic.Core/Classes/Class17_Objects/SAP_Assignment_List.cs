/*
 * Gives the class 17 descriptions one fixed instance id in place of the base's throwing one.
 */
namespace DALRETEC.Atomic.Core.Classes.Class17_Objects
{
    public class SAP_Assignment_List : Class17_SapAssignment
    {
        public override string instanceId => "0000290000ff";
    }
}
