/*
 * Builds an outgoing secured APDU, the counterpart of the decryption manager. Encrypt forms the
 * security control byte from the key's key set and the security type, calls generateNext on the
 * invocation counter, and derives the additional authenticated data and the IV. It then runs
 * AES_GCM.Encrypt. aesGcmEncryptOutputToByteList lays out the control byte, counter and a body
 * that depends on the security type, and getAPDU_TAG_LEN prepends the ciphered tag and length. The
 * resulting order is tag, length, control byte, counter, payload, then the authentication tag
 * where one is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETEC.Atomic.Ciphering.AesGcmManagement;
using DALRETEC.Atomic.Ciphering.Libs;
using DALRETEC.Atomic.Ciphering.Model;
using static DALRETEC.Atomic.Ciphering.Model.EnumsKeyManagement;
using DALRETEC.Atomic.Ciphering.Model.Keys;
using static Contracts.Utility;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Common.Specifications;
using Contracts;
using DALRETEC.Atomic.Core.CosemApdus;
using ParsersAndDecoders;
using Key = DALRETEC.Atomic.Ciphering.Model.Keys.Key;

namespace DALRETEC.Atomic.Core.EncryptDecryptManager
{
    public class AES_GCM_Encryption_Manager
    {

        public static List<byte> Encrypt(
            XDLMS_APDU apdu, InvocationCounter invocationCounter,
            SecurityType securityType, Key Encryption_Key,
            GlobalKey Authentication_Key, ServerSystemTitle serverSystemTitle,
            Security_Suite_Id securitySuiteId = Security_Suite_Id.Zero,
            CompressionUse compressionUse = CompressionUse.NoCompression)
        {

            // The key set in the control byte comes from the encryption key; the decryption side
            // reads it back to choose between the unicast and broadcast keys.
            Security_Control_Byte security_Control_Byte = new Security_Control_Byte(
                Encryption_Key.keySet,
                securityType,
                Security_Suite_Id.Zero,
                CompressionUse.NoCompression);
            // generateNext runs before InitializationVector.generate and
            // invocationCounter.toByteList read the same counter object, so the IV and the header
            // both see the state it leaves.
            uint ic_next_temp = invocationCounter.generateNext();
            // The APDU bytes are passed for every security type.
            // Additional_Authenticated_Data.generate decides from securityType how they are used.
            List<byte> Additional_Authenticated_Data = DALRETEC.Atomic.Ciphering.AesGcmManagement.Additional_Authenticated_Data.generate(
                apdu.toByteList(), securityType, Authentication_Key.encryptionKey, security_Control_Byte);
            List<byte> Initialization_Vector = InitializationVector.generate(
                serverSystemTitle, invocationCounter);
            AES_GCM aesgcm = new AES_GCM();

            AES_GCM_Encryption_Output aesGcm_Encrypt_Out;
            // Authentication only encrypts an empty plaintext, so GCM yields only a tag over the
            // AAD. The clear APDU is added to the frame later.
            if (securityType == SecurityType.AuthenticationOnly)
            {//Just authentication
                aesGcm_Encrypt_Out = aesgcm.Encrypt(new byte[] { }, Additional_Authenticated_Data.ToArray(),
                    Initialization_Vector.ToArray(), Encryption_Key.encryptionKey.ToArray());
            }
            else
            {//Encrypt and Authentication--> AuthenticatedEncryption
                aesGcm_Encrypt_Out = aesgcm.Encrypt(apdu.toByteList().ToArray(), Additional_Authenticated_Data.ToArray(),
                    Initialization_Vector.ToArray(), Encryption_Key.encryptionKey.ToArray());
            }


            return aesGcmEncryptOutputToByteList(
                security_Control_Byte, invocationCounter, apdu,
                Encryption_Key, aesGcm_Encrypt_Out, securityType);
        }

        /// <summary>
        /// Appends control byte, counter bytes and body, then prepends tag and length. The length
        /// therefore counts everything built before the InsertRange.
        /// </summary>
        private static List<byte> aesGcmEncryptOutputToByteList(
            Security_Control_Byte SC, InvocationCounter invocationCounter,
            XDLMS_APDU apdu, Key encryption_Key, AES_GCM_Encryption_Output aesGcmOutput,
            SecurityType securityType)
        {
            List<byte> output = new List<byte>();

            output.Add(SC.toByte());
            output.AddRange(invocationCounter.toByteList());
            switch (securityType)
            {
                case SecurityType.NoSecurity:
                    break;
                case SecurityType.EncryptionOnly:
                    output.AddRange(aesGcmOutput.CipheredBytes);
                    break;
                // The clear APDU goes before the tag, the order the decryption side's A-only
                // branch reads.
                case SecurityType.AuthenticationOnly:
                    output.AddRange(apdu.toByteList());
                    output.AddRange(aesGcmOutput.AuthenticationTag);
                    break;
                case SecurityType.AuthenticatedEncryption:
                    output.AddRange(aesGcmOutput.CipheredBytes);
                    output.AddRange(aesGcmOutput.AuthenticationTag);
                    break;
            }
            // Inserted at index 0 only after the body is complete, because the length is
            // output.Count. For example, 1 control byte, 4 counter bytes, 20 ciphered bytes and 12
            // tag bytes give 37.
            output.InsertRange(0, getAPDU_TAG_LEN(apdu, encryption_Key, output.Count));

            return output;
        }

        /// <summary>
        /// Maps the inner APDU tag to a global or a dedicated ciphered tag, chosen by the key's
        /// gloOrDed. For get, set and action, the dedicated value is the global one plus 8 (C8
        /// becomes D0). An unlisted APDU tag adds no tag byte, and only the length is returned.
        /// </summary>
        private static List<byte> getAPDU_TAG_LEN(
            XDLMS_APDU apdu,
            Key encryption_Key, int len)
        {
            List<byte> tagInt = new List<byte>();
            switch (encryption_Key.gloOrDed)
            {
                case Key.GloOrDed.Global:
                    switch (apdu.apduTAG)
                    {
                        case Contracts.Enums.APDU_TAG.get_request:
                            tagInt.Add((byte)0xC8);
                            break;
                        case Contracts.Enums.APDU_TAG.set_request:
                            tagInt.Add((byte)0xC9);
                            break;
                        case Contracts.Enums.APDU_TAG.action_request:
                            tagInt.Add((byte)0xCB);
                            break;
                        case Contracts.Enums.APDU_TAG.get_response:
                            tagInt.Add((byte)0xCC);
                            break;
                        case Contracts.Enums.APDU_TAG.set_response:
                            tagInt.Add((byte)0xCD);
                            break;
                        case Contracts.Enums.APDU_TAG.action_response:
                            tagInt.Add((byte)0xCF);
                            break;
                        case Contracts.Enums.APDU_TAG.confirmedServiceError:
                            tagInt.Add((byte)0x2E);
                            break;
                        case Contracts.Enums.APDU_TAG.initiateRequest:
                            tagInt.Add((byte)0x21);
                            break;
                        case Contracts.Enums.APDU_TAG.initiateResponse:
                            tagInt.Add((byte)0x28);
                            break;
                        default:
                            break;
                    }
                    break;
                case Key.GloOrDed.Dedicated:
                    switch (apdu.apduTAG)
                    {
                        case Contracts.Enums.APDU_TAG.get_request:
                            tagInt.Add((byte)0xD0);
                            break;
                        case Contracts.Enums.APDU_TAG.set_request:
                            tagInt.Add((byte)0xD1);
                            break;
                        case Contracts.Enums.APDU_TAG.action_request:
                            tagInt.Add((byte)0xD3);
                            break;
                        case Contracts.Enums.APDU_TAG.get_response:
                            tagInt.Add((byte)0xD4);
                            break;
                        case Contracts.Enums.APDU_TAG.set_response:
                            tagInt.Add((byte)0xD5);
                            break;
                        case Contracts.Enums.APDU_TAG.action_response:
                            tagInt.Add((byte)0xD7);
                            break;
                        case Contracts.Enums.APDU_TAG.confirmedServiceError:
                            tagInt.Add((byte)0x4E);
                            break;
                        case Contracts.Enums.APDU_TAG.initiateRequest:
                            tagInt.Add((byte)0x41);
                            break;
                        case Contracts.Enums.APDU_TAG.initiateResponse:
                            tagInt.Add((byte)0x48);
                            break;
                        default:
                            break;
                    }
                    break;
            }
            // The length bytes come from Axdr.MakeVariableLength applied to len.
            tagInt.AddRange(ParsersAndDecoders.Axdr.MakeVariableLength((uint)len));
            return tagInt;

        }
    }
}
