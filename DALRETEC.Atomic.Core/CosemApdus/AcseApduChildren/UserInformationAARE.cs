/*
 * Carries either an initiate response or a confirmed service error taken from an association
 * response.
 */
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;

namespace DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren
{
    public class UserInformationAARE
    {
        public InitiateResponse InitiateResponse { get; set; }
        public ConfirmedServiceError confirmedServiceError { get; set; }

        /// <summary>
        /// Each constructor sets one member and nulls the other, so a caller can tell which was
        /// received by checking for null.
        /// </summary>
        public UserInformationAARE(InitiateResponse initiateResponse)
        {
            InitiateResponse = initiateResponse;
            confirmedServiceError = null;
        }

        public UserInformationAARE(ConfirmedServiceError confirmedServiceError)
        {
            this.confirmedServiceError = confirmedServiceError;
            InitiateResponse = null;
        }
    }
}
