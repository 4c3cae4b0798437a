/*
 * Base for every packet body, with defaults that subclasses override: a Packet tag, a fresh
 * APDU_TAG and a null byte list. The static getType sorts any instance into an ApduType family by
 * its runtime class. It tests action, get, set, initiate, association and release types in that
 * order and falls back to Others.
 */
using System;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.CosemApdus
{
    public class APDU
    {
        public const int APDU_TAG_SIZE = 1;

        public virtual Contracts.Enums.APDU_TAG apduTAG { get { return new Contracts.Enums.APDU_TAG(); } }
        public virtual TAG tag { get { return TAG.Packet; } }
        /// <summary>
        /// The base has no encoding and returns null, so serialising a plain APDU gives null rather
        /// than an empty list.
        /// </summary>
        public virtual List<byte> toByteList()
        {
            return null;
        }
        
        /// <summary>
        /// A null apdu throws NullReferenceException, since GetType is called before any check.
        /// </summary>
        public static ApduType getType(APDU apdu)
        {
            // IsSubclassOf is false for the class itself, so the first three branches match only
            // derived classes, while the later ones also test the exact type.
            if (apdu.GetType().IsSubclassOf(typeof(XdlmsApduChildren.Action_Response)) || apdu.GetType().IsSubclassOf(typeof(XdlmsApduChildren.Action_Request)))
                return ApduType.Action;
            else if (apdu.GetType().IsSubclassOf(typeof(XdlmsApduChildren.Get_Response)) || apdu.GetType().IsSubclassOf(typeof(XdlmsApduChildren.Get_Request)))
                return ApduType.Getting;
            else if (apdu.GetType().IsSubclassOf(typeof(XdlmsApduChildren.Set_Response)) || apdu.GetType().IsSubclassOf(typeof(XdlmsApduChildren.Set_Request)))
                return ApduType.Setting;
            else if (apdu.GetType() == typeof(XdlmsApduChildren.InitiateRequest) ||
                apdu.GetType().IsSubclassOf(typeof(XdlmsApduChildren.InitiateRequest)) ||
                apdu.GetType() == typeof(XdlmsApduChildren.InitiateResponse) ||
                apdu.GetType().IsSubclassOf(typeof(XdlmsApduChildren.InitiateResponse)))
            {
                return ApduType.Initiation;
            }
            else if (apdu.GetType() == typeof(AcseApduChildren.AARQ.AARQ_apdu) ||
                apdu.GetType().IsSubclassOf(typeof(AcseApduChildren.AARQ.AARQ_apdu)) ||
              apdu.GetType() == typeof(AcseApduChildren.AARE.AARE_apdu) ||
              apdu.GetType().IsSubclassOf(typeof(AcseApduChildren.AARE.AARE_apdu)))
            {
                return ApduType.MakingAssociation;
            }
            else if (apdu.GetType() == typeof(AcseApduChildren.RLRQ.RLRQ_apdu)
                || apdu.GetType().IsSubclassOf(typeof(AcseApduChildren.RLRQ.RLRQ_apdu)) ||
                 apdu.GetType() == typeof(AcseApduChildren.RLRE.RLRE_apdu) ||
                 apdu.GetType().IsSubclassOf(typeof(AcseApduChildren.RLRE.RLRE_apdu)))
                return ApduType.ReleasingAssociation;
            return ApduType.Others;
        }
    }
}
