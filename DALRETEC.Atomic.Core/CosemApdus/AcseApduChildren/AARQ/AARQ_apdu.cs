/*
 * Builds the byte encoding of an association request for three security variants that share one
 * base. The base constructor wraps an InitiateRequest in a UserInformationAARQ; that request is
 * built from the model's protocol version, the shared Conformance.ProposedConformance,
 * ConfigurableConsts.BlockSize and an optional dedicated key. The HLS and LLS encoders write the
 * request tag, then one length byte that sums the part sizes, then the parts in a fixed order.
 * They include the calling AP title only for the ciphering application context. The no-security
 * class returns a constant byte list and uses nothing from the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using DALRETEC.Atomic.Core.Model;
using Contracts;
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARQ
{
    public abstract class AARQ_apdu : ACSE_APDU
    {
        /// <summary>
        /// The byte properties read this model each time they are called, so an encoding reflects
        /// the model's state at that moment.
        /// </summary>
        public AssociationModel AssociationModel;
        /// <summary>
        /// Hex string that CallingApTitle turns into the calling AP title; the constructor without
        /// a system title leaves it null.
        /// </summary>
        protected string SysTitle;

        public override TAG tag
        {
            get { return TAG.AARQ_apdu; }
        }

        /// <summary>
        /// Builds the user information once, here; a null DedicatedKey is passed through to
        /// InitiateRequest as is.
        /// </summary>
        protected AARQ_apdu(AssociationModel model, string SysTitle, List<byte> DedicatedKey = null)
        {
            AssociationModel = model;
            this.SysTitle = SysTitle;
            userInformationAARQ = new UserInformationAARQ(new InitiateRequest(
                    AssociationModel.ProtocolVersion,
                    Conformance.ProposedConformance,
                    ConfigurableConsts.BlockSize,
                    DedicatedKey));
        }

        /// <summary>
        /// Same setup without a system title, so SysTitle stays null; of the three subclasses, only
        /// AARQ_NoSecurity calls this one, and it never reads SysTitle.
        /// </summary>
        protected AARQ_apdu(AssociationModel model, List<byte> DedicatedKey = null)
        {
            AssociationModel = model;
            userInformationAARQ = new UserInformationAARQ(new InitiateRequest(
                    AssociationModel.ProtocolVersion,
                    Conformance.ProposedConformance,
                    ConfigurableConsts.BlockSize,
                    DedicatedKey));
        }

        /// <summary>
        /// Tag byte that the HLS and LLS encoders write first; AARQ_NoSecurity hard-codes the same
        /// value instead of reading it.
        /// </summary>
        public byte AarqTag
        {
            get { return 0x60; }
        }

        public byte Lenght { get; set; }

        /// <summary>
        /// Each of these properties builds a new encoder from the current model on every read, so
        /// two reads can differ if the model changed between them.
        /// </summary>
        public List<byte> ApplicationContextNameBytes
        {
            get
            {
                return new ApplicationContextName(AssociationModel.getApplicationContextName()).ToByteList();
            }
        }

        public List<byte> SenderAcseRequirementsBytes
        {
            get
            {
                return new SenderAcseRequirements().ToByteList();
            }
        }

        public List<byte> MechanismNameBytes
        {
            get
            {
                return new MechanismName(AssociationModel.MechanismNames).ToByteList();
            }
        }

        public List<byte> AuthenticationValueBytes
        {
            get
            {
                return new AuthenticationValue(AssociationModel.AuthenticationValue).ToByteList();
            }
        }

        public UserInformationAARQ userInformationAARQ { get; set; }

        /// <summary>
        /// The base version returns null; AARQ_HLS and AARQ_LLS override it so that the user
        /// information wraps initiate request bytes supplied by the caller.
        /// </summary>
        public virtual List<byte> toByteList(List<byte> InitiateRequest)
        {
            return null;
        }
    }

    /// <summary>
    /// Encodes a request whose mechanism name comes from the model as given, unlike AARQ_LLS, which
    /// sets the low level mechanism itself.
    /// </summary>
    public class AARQ_HLS : AARQ_apdu
    {
        public AARQ_HLS(AssociationModel model, string SysTitle)
            : base(model, SysTitle)
        {
        }

        /// <summary>
        /// Passes a dedicated key into the InitiateRequest that the base constructor builds.
        /// </summary>
        public AARQ_HLS(AssociationModel model, string SysTitle, List<byte> dedkey)
            : base(model, SysTitle, dedkey)
        {
        }

        /// <summary>
        /// Gathers every part first so the length byte can be written right after the tag. The
        /// calling AP title is always encoded, but it is counted and emitted only for the ciphering
        /// context. Example: an 8-byte system title gives a 12-byte title part (two tag-length
        /// pairs plus 8 bytes), which the ciphering branch adds both to the length and to the
        /// output.
        /// </summary>
        public override List<byte> toByteList()
        {
            var lst = new List<byte>
            {
                AarqTag
            };
            var applicationContextNameBytes = ApplicationContextNameBytes;
            var callingApTitleBytes = new CallingApTitle(SysTitle).ToByteList();
            var senderAcseRequirementsBytes = SenderAcseRequirementsBytes;
            var mechanismNameBytes = MechanismNameBytes;
            var authenticationValueBytes = AuthenticationValueBytes;
            var userInformationAARQBytes = userInformationAARQ.ToByteList();
            // The length byte covers only the content after it; the cast keeps the low eight bits,
            // so the byte matches what follows only while the sum is at most 255.
            if (AssociationModel.getApplicationContextName() == ApplicationContextNameEnum.Logical_Name_Referencing_With_Ciphering)
            {
                lst.Add((byte)(applicationContextNameBytes.Count +
                               callingApTitleBytes.Count +
                               senderAcseRequirementsBytes.Count +
                               mechanismNameBytes.Count +
                               authenticationValueBytes.Count +
                               userInformationAARQBytes.Count));
            }
            else
            {
                lst.Add((byte)(applicationContextNameBytes.Count +
                               senderAcseRequirementsBytes.Count +
                               mechanismNameBytes.Count +
                               authenticationValueBytes.Count +
                               userInformationAARQBytes.Count));
            }

            // Parts are appended in the same order, and under the same condition, as they were
            // summed, which keeps the length byte equal to the number of bytes after it.
            lst.AddRange(applicationContextNameBytes);
            if (AssociationModel.getApplicationContextName() == ApplicationContextNameEnum.Logical_Name_Referencing_With_Ciphering)
            {
                lst.AddRange(callingApTitleBytes);
            }
            lst.AddRange(senderAcseRequirementsBytes);
            lst.AddRange(mechanismNameBytes);
            lst.AddRange(authenticationValueBytes);
            lst.AddRange(userInformationAARQBytes);
            return lst;
        }

        /// <summary>
        /// Same layout as the parameterless encoder, except that the user information wraps the
        /// given initiate request bytes; this overload never encodes the stored InitiateRequest.
        /// </summary>
        public override List<byte> toByteList(List<byte> initiateRequest)
        {
            var lst = new List<byte>
            {
                AarqTag
            };
            var applicationContextNameBytes = ApplicationContextNameBytes;
            var callingApTitleBytes = new CallingApTitle(SysTitle).ToByteList();
            var senderAcseRequirementsBytes = SenderAcseRequirementsBytes;
            var mechanismNameBytes = MechanismNameBytes;
            var authenticationValueBytes = AuthenticationValueBytes;
            var userInformationAARQBytes = userInformationAARQ.ToByteList(initiateRequest);
            if (AssociationModel.getApplicationContextName() == ApplicationContextNameEnum.Logical_Name_Referencing_With_Ciphering)
            {
                lst.Add((byte)(applicationContextNameBytes.Count +
                               callingApTitleBytes.Count +
                               senderAcseRequirementsBytes.Count +
                               mechanismNameBytes.Count +
                               authenticationValueBytes.Count +
                               userInformationAARQBytes.Count));
            }
            else
            {
                lst.Add((byte)(applicationContextNameBytes.Count +
                               senderAcseRequirementsBytes.Count +
                               mechanismNameBytes.Count +
                               authenticationValueBytes.Count +
                               userInformationAARQBytes.Count));
            }

            lst.AddRange(applicationContextNameBytes);
            if (AssociationModel.getApplicationContextName() == ApplicationContextNameEnum.Logical_Name_Referencing_With_Ciphering)
            {
                lst.AddRange(callingApTitleBytes);
            }
            lst.AddRange(senderAcseRequirementsBytes);
            lst.AddRange(mechanismNameBytes);
            lst.AddRange(authenticationValueBytes);
            lst.AddRange(userInformationAARQBytes);
            return lst;
        }
    }

    /// <summary>
    /// Encodes a low level security request; its encoders are the same as AARQ_HLS's, and the two
    /// classes differ only in the mechanism this constructor sets.
    /// </summary>
    public class AARQ_LLS : AARQ_apdu
    {
        /// <summary>
        /// Runs after the base constructor has stored the model, so the mechanism set here is what
        /// MechanismNameBytes later encodes.
        /// </summary>
        public AARQ_LLS(AssociationModel model, string SysTitle)
            : base(model, SysTitle)
        {
            AssociationModel.MechanismNames = MechanismNamesEnum.Cosem_Low_Level_Security_Mechanism_Name;
        }

        /// <summary>
        /// Example without ciphering: the low level mechanism name is 9 bytes, the requirements
        /// field 4, and an 8-byte password 12, so these three add 25 to the length, on top of the
        /// context name and the user information.
        /// </summary>
        public override List<byte> toByteList()
        {
            var lst = new List<byte>
            {
                AarqTag
            };
            var applicationContextNameBytes = ApplicationContextNameBytes;
            var callingApTitleBytes = new CallingApTitle(SysTitle).ToByteList();
            var senderAcseRequirementsBytes = SenderAcseRequirementsBytes;
            var mechanismNameBytes = MechanismNameBytes;
            var authenticationValueBytes = AuthenticationValueBytes;
            var userInformationAARQBytes = userInformationAARQ.ToByteList();
            if (AssociationModel.getApplicationContextName() == ApplicationContextNameEnum.Logical_Name_Referencing_With_Ciphering)
            {
                lst.Add((byte)(applicationContextNameBytes.Count +
                               callingApTitleBytes.Count +
                               senderAcseRequirementsBytes.Count +
                               mechanismNameBytes.Count +
                               authenticationValueBytes.Count +
                               userInformationAARQBytes.Count));
            }
            else
            {
                lst.Add((byte)(applicationContextNameBytes.Count +
                               senderAcseRequirementsBytes.Count +
                               mechanismNameBytes.Count +
                               authenticationValueBytes.Count +
                               userInformationAARQBytes.Count));
            }

            lst.AddRange(applicationContextNameBytes);
            // The calling AP title goes right after the context name, in the position where the
            // ciphering branch counted it.
            if (AssociationModel.getApplicationContextName() == ApplicationContextNameEnum.Logical_Name_Referencing_With_Ciphering)
            {
                lst.AddRange(callingApTitleBytes);
            }
            lst.AddRange(senderAcseRequirementsBytes);
            lst.AddRange(mechanismNameBytes);
            lst.AddRange(authenticationValueBytes);
            lst.AddRange(userInformationAARQBytes);
            return lst;
        }

        /// <summary>
        /// Same as AARQ_HLS's overload: the given bytes take the place of the stored
        /// InitiateRequest's encoding.
        /// </summary>
        public override List<byte> toByteList(List<byte> initiateRequest)
        {
            var lst = new List<byte>
            {
                AarqTag
            };
            var applicationContextNameBytes = ApplicationContextNameBytes;
            var callingApTitleBytes = new CallingApTitle(SysTitle).ToByteList();
            var senderAcseRequirementsBytes = SenderAcseRequirementsBytes;
            var mechanismNameBytes = MechanismNameBytes;
            var authenticationValueBytes = AuthenticationValueBytes;
            var userInformationAARQBytes = userInformationAARQ.ToByteList(initiateRequest);
            if (AssociationModel.getApplicationContextName() == ApplicationContextNameEnum.Logical_Name_Referencing_With_Ciphering)
            {
                lst.Add((byte)(applicationContextNameBytes.Count +
                               callingApTitleBytes.Count +
                               senderAcseRequirementsBytes.Count +
                               mechanismNameBytes.Count +
                               authenticationValueBytes.Count +
                               userInformationAARQBytes.Count));
            }
            else
            {
                lst.Add((byte)(applicationContextNameBytes.Count +
                               senderAcseRequirementsBytes.Count +
                               mechanismNameBytes.Count +
                               authenticationValueBytes.Count +
                               userInformationAARQBytes.Count));
            }

            lst.AddRange(applicationContextNameBytes);
            if (AssociationModel.getApplicationContextName() == ApplicationContextNameEnum.Logical_Name_Referencing_With_Ciphering)
            {
                lst.AddRange(callingApTitleBytes);
            }
            lst.AddRange(senderAcseRequirementsBytes);
            lst.AddRange(mechanismNameBytes);
            lst.AddRange(authenticationValueBytes);
            lst.AddRange(userInformationAARQBytes);
            return lst;
        }
    }

    /// <summary>
    /// Sends a fixed request that ignores the model entirely; neither the mechanism, the
    /// authentication value, ProposedConformance nor BlockSize changes its bytes.
    /// </summary>
    public class AARQ_NoSecurity : AARQ_apdu
    {
        public AARQ_NoSecurity(AssociationModel model)
            : base(model)
        {
        }

        /// <summary>
        /// Returns a new list on every call, so a caller may change it without affecting later
        /// requests.
        /// </summary>
        public override List<byte> toByteList()
        {
            return new List<byte>()
            {
                0x60,
                0x1d,
                0xa1,
                0x09,
                0x06,
                0x07,
                0x60,
                0x85,
                0x74,
                0x05,
                0x08,
                0x01,
                0x01,

                0xbe, // tag is a length-value (LV) to encode xDLMS-InitiateRequest (0x01)
                0x10,
                0x04,
                0x0E,
                0x01, //DLMS Initiate.request
                0x00,
                0x00,
                0x00,
                0x06,
                0x5f,
                0x1f,
                0x04,
                0x00,
                0x00,//proposed conformance
                0x7e,
                0x1f,
                0x04,
                0xB0//upper limit of client PDU
            };
        }
    }
}
