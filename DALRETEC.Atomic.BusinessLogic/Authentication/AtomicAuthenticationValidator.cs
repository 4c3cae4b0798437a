/*
 * Accepts a caller only when the user name and password are both non-empty and exactly match the
 * configured Atomic credentials, using ordinal, case-sensitive string comparison. Each rejection
 * is thrown as a FaultException carrying an AtomicFault with Result false and the first IP address
 * from IpManipulations, and returning without throwing is what lets the caller in.
 */
using DALRETEC.Atomic.Common;

using System.IdentityModel.Selectors;
using DALRETEC.Atomic.Common.Logger;
using System.ServiceModel;
using Contracts;

namespace DALRETEC.Atomic.BusinessLogic.Authentication
{
    /// <summary>
    /// As a UserNamePasswordValidator, WCF hands it each request's credentials, and the empty check
    /// runs first so that missing values get their own description instead of the wrong-credentials
    /// message, which echoes the user name.
    /// </summary>
    public class AtomicAuthenticationValidator:UserNamePasswordValidator
    {
        /// <summary>
        /// validates the user if it's the atomic username and password
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        public override void Validate(string userName, string password)
        {
            //Checking if properties are null or empty
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
                throw new FaultException<AtomicFault>(new AtomicFault()
                {
                    Description = "Username and password required",
                    Message = "Atomic Head End Authentication Error",
                    Result = false,
                    AtomicIpAddress = IpManipulations.Instance.FirstIpAddress,
                });

            //Checking Atomic valid username and pssword
            if (ConfigurableConsts.AtomicUsername != userName || ConfigurableConsts.AtomicPassword != password)
                throw new FaultException<AtomicFault>(new AtomicFault()
                {
                    Description = string.Format("Wrong username ({0}) or password ", userName),
                    Message = "Atomic Head End Authentication Error",
                    Result = false,
                    AtomicIpAddress = IpManipulations.Instance.FirstIpAddress,
                });
        }
    }
}
