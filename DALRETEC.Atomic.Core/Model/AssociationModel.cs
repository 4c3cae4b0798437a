/*
 * Holds the association settings: authentication type, mechanism, authentication value, protocol
 * version and the application context name. The context name can be set directly or chosen from
 * two caller-supplied conditions.
 */
using static Contracts.Enums;
using System;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.Model
{
    public class AssociationModel
    {
        public AssociationModel()
        {
            // New models start with ProtocolVersion 6 unless a caller overwrites it.
            ProtocolVersion = 6;
        }
        public AuthenticationTypeEnum AuthenticationType { get; set; }

        ApplicationContextNameEnum _applicationContextName;
        public ApplicationContextNameEnum getApplicationContextName()
        {
            return _applicationContextName;
        }
        public void setApplicationContextName(ApplicationContextNameEnum a)
        {
            _applicationContextName = a;
        }
        /// <summary>
        /// Truth table: ciphering false gives No_Ciphering and returns true. Ciphering true with
        /// meter info true gives With_Ciphering and returns true. Ciphering true with meter info
        /// false leaves the earlier value unchanged and returns false. meterInfoCondition is
        /// evaluated only when ciphering is true.
        /// </summary>
        public bool setApplicationContextName(Func<bool> cipheringCondition, Func<bool> meterInfoCondition)
        {
            if (cipheringCondition())
            {
                if (meterInfoCondition())
                {
                    _applicationContextName = ApplicationContextNameEnum.Logical_Name_Referencing_With_Ciphering;
                    return true;
                }
                else
                    return false;
            }
            else
            {
                _applicationContextName = ApplicationContextNameEnum.Logical_Name_Referencing_No_Ciphering;
                return true;
            }
        }
        public MechanismNamesEnum MechanismNames { get; set; }
        public List<byte> AuthenticationValue { get; set; }

        public byte ProtocolVersion { get; set; }
    }
}
