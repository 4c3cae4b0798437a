/*
 * Wraps the password bytes given to the constructor. toByteList returns that same list object, so
 * a change made through either reference is seen by both.
 */
using System.Collections.Generic;

namespace Velvovik.ApplicationLayer.Components
{
    public class AdditionalInfoDomainAux
    {
        public List<byte> messageAuthenticationCode { get; set; }

        public AdditionalInfoDomainAux(List<byte> messageAuthenticationCode)
        {
            this.messageAuthenticationCode = messageAuthenticationCode;
        }

        internal List<byte> toByteList()
        {
            return messageAuthenticationCode;
        }
    }
}
