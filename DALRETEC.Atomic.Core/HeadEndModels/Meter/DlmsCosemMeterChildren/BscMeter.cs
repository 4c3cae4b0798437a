/*
 * Specializes the generic DLMS/COSEM meter for one device family. It forwards the three
 * constructor shapes to the base class unchanged. It turns off the list forms of Get, Set and
 * Action requests, adds event-notification requests to the APDU tags the base returns from
 * skippingApdus, and always selects high level security with logical name referencing.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARQ;
using DALRETEC.Atomic.Core.Model;
using static Contracts.Enums;
using Hes.Models.TransportLayers;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using DALRETEC.Atomic.Common;
using static DALRETEC.Atomic.Common.Consts;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms.HlsChildren;
using Contracts;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren
{
    public class BscMeter : DlmsCosemMeter
    {
        public BscMeter(Socket metersocket, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper)
           : base(metersocket, prtcl)
        {

        }
        public BscMeter(string logicalDevName, IPAddress meterIp, int port, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper)
            : base(logicalDevName, meterIp, port, prtcl)
        {

        }
        public BscMeter() : base()
        {
        }



        /// <summary>
        /// Tells the base class that list Get requests are not supported for this meter; the Action
        /// and Set overrides below report the same.
        /// </summary>
        public override bool isGetListEnabled()
        {
            return false;
        }

        public override bool isActionListEnabled()
        {
            return false;
        }

        public override bool isSetListEnabled()
        {
            return false;
        }
        /// <summary>
        /// The returned list holds event_notification_request first, then every tag the base
        /// returns; duplicates are not removed.
        /// </summary>
        public override List<APDU_TAG> skippingApdus()
        {
            var lst = new List<APDU_TAG> { APDU_TAG.event_notification_request };
            lst.AddRange(base.skippingApdus());

            return lst;
        }

        /// <summary>
        /// Both branches return HighLevelSecurityLn, so the CipheringEnabled flag does not change
        /// the outcome.
        /// </summary>
        public override AuthenticationTypeEnum specifyAssociationLevel()
        {

            if (this.meterInfo.CipheringEnabled)
                return AuthenticationTypeEnum.HighLevelSecurityLn;


            return AuthenticationTypeEnum.HighLevelSecurityLn;
        }

    }

}
