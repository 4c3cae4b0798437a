using System.Runtime.Serialization;

namespace Contracts.SmsServicesContracts
{
    /// <summary>
    /// An sms service provider as the master lists it (IMdmService.GetListOfSmsProvider).
    /// </summary>
    [DataContract]
    public class SmsServiceProvider
    {
    }
}
