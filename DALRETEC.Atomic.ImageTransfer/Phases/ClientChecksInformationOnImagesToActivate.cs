/*
 * Declares a class in the phases namespace that has no members.
 */
namespace DALRETEC.Atomic.ImageTransfer.Phases
{
    public class ClientChecksInformationOnImagesToActivate
    {
       
    }
}
