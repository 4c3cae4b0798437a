/*
 * Two fixed class 6 instances that differ only by instance id, with every description inherited
 * from Class6_RegisterActivation.
 */
namespace DALRETEC.Atomic.Core.Classes.Class6_Objects
{
    public class RegisterActivation_Energy_Object : Class6_RegisterActivation
    {
        public override string instanceId => "00000E0001FF";
    }
    public class RegisterActivation_MaximimDemand_Object : Class6_RegisterActivation
    {
        public override string instanceId => "00000E0002FF";
    }
}
