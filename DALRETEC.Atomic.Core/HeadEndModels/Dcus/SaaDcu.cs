/*
 * A DlmsCosemMeter subclass that passes the socket and protocol straight to its base and overrides
 * only the association level, which is always HighLevelSecurityLn.
 */
using DALRETEC.Atomic.Core.Classes.Class17Components;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using RabbitMq.Sender;
using System.Net.Sockets;
using Contracts;
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.HeadEndModels.Dcus
{
    public class SaaDcu : DlmsCosemMeter
    {
        public SaaDcu(Socket metersocket, ApplicationProtocol prtcl = ApplicationProtocol.NotDetermined) : base(metersocket, prtcl)
        { }

        public override AuthenticationTypeEnum specifyAssociationLevel()
        {
            return AuthenticationTypeEnum.HighLevelSecurityLn;
        }
    }
}
