/*
 * Unwraps secured APDUs. Each of the four public methods reads a security control byte and a
 * 4-byte invocation counter. It builds the GCM IV from the system-title bytes followed by the
 * counter bytes as they appear in the frame. Depending on the control byte's A and E flags, it
 * passes the payload, tag and additional authenticated data to BouncyCastle.DecryptBouncy and
 * returns the plain bytes. The service-specific variants expect a leading APDU tag and a
 * variable-size length field, decoded by extractArrayLength, while the general-ciphering variants
 * start at the control byte and use the whole list count as the length. The Ded variants use the
 * one dedicated key given, the Glo variants pick the unicast or broadcast key from a list by the
 * control byte, and the authentication key only feeds Additional_Authenticated_Data.generate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETEC.Atomic.Ciphering.AesGcmManagement;
using DALRETEC.Atomic.Ciphering.Libs;
using DALRETEC.Atomic.Ciphering.Model;
using static DALRETEC.Atomic.Ciphering.Model.EnumsKeyManagement;
using DALRETEC.Atomic.Ciphering.Model.Keys;
using Contracts;
using static Contracts.Utility;
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.EncryptDecryptManager
{
    public class AES_GCM_Decryption_Manager
    {

        /// <summary>
        /// Offset of the APDU tag byte; only the service-specific methods read it, because only
        /// their frames start with a tag.
        /// </summary>
        public const int INDEX_APDU_TAG = 0;

        /// <summary>
        /// Offset of the first length byte, directly after the tag. extractArrayLength reads from
        /// here and reports how many bytes the length took.
        /// </summary>
        public static int INDEX_LEN = 1;
        /// <summary>
        /// The control byte and counter after the length take 1 and 4 bytes, which is the 5
        /// subtracted in every payload-length calculation.
        /// </summary>
        public const int SIZEOF_SC = 1;
        public const int SIZEOF_IC = 4;
        /// <summary>
        /// Size of the GCM authentication tag that trails the payload whenever the A flag is set.
        /// </summary>
        public static int SIZEOF_TAG = 12;


        /// <summary>
        /// Return the plain chipherd APDU (removed tag, len, Sc, IC, AT (12 byte)).
        /// This function first test the signaled SO: GMAC, decryption; then decide the
        /// sAA and K that should be used.
        /// CipheredApdu = (tag + len + SO + IC + E(K, GCM(GPlain),EAC)+ TA )
        /// sAA = (prefix (from sender to receiver) + Challenge)
        /// secondary_AKsAAKey is candidate key by the receiver that might be used.
        /// return bytes of plain of chiphered APDU.
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="systemTitle">in hex representation</param>
        /// <returns></returns>
        public static List<byte> DecryptServiceSpecificDed
            (List<byte> bytes, DedicatedKey Encryption_Key, GlobalKey Authentication_Key, string sysT)
        {
            try
            {
                APDU_TAG tag = (APDU_TAG)bytes[INDEX_APDU_TAG];

                int skip = 0;
                // The length field is BER-style: byte 30 gives 48 with skip 1, and bytes 82 01 2C
                // give 300 with skip 3. skip then locates the control byte.
                uint length = extractArrayLength(bytes, INDEX_LEN,
                    out skip);

                // i lands on the control byte: 2 after a one-byte length, 4 after 82 01 2C.
                int i = INDEX_LEN + skip;
                Security_Control_Byte receiverSC = Security_Control_Byte.readByte(bytes[i]);
                i += SIZEOF_SC;
                // The counter bytes are copied and reversed so that BitConverter on a
                // little-endian host reads them as big-endian; 00 00 01 02 becomes 258.
                byte[] ic = (bytes.GetRange(i, SIZEOF_IC)).ToArray();
                Array.Reverse(ic);
                uint receiverIC = BitConverter.ToUInt32(ic, 0);


                List<byte> Initialization_Vector = new List<byte>();

                Initialization_Vector.AddRange(Utility.FillBytesByHexString(sysT));

                // The IV takes the counter bytes straight from the list, not the reversed copy, so
                // they keep their wire order. Its length is the system title length plus 4.
                Initialization_Vector.AddRange(bytes.GetRange(i, SIZEOF_IC).ToArray());

                // j is the first payload byte, right after the counter.
                int j = i + SIZEOF_IC;

                int payloadLength;
                int Du_j;
                List<byte> add_AuthData;
                //sAA = Prefix (from challenger) | PassToChxt
                BouncyCastle bouncy = new BouncyCastle();
                AES_GCM_Decryption_Output output = new AES_GCM_Decryption_Output();

                // first time check the A and E
                if (receiverSC.A && !receiverSC.E)
                {//1. add_Aut_Data, GMAC, then PlainAPDU                                     
                    // The length field counts control byte, counter, payload and tag, so the
                    // payload is length minus 5 minus 12. For example, length 48 gives 31 payload
                    // bytes starting at j=7 and a tag at indexes 38..49 of a 50-byte frame.
                    payloadLength = (int)length - (5 + SIZEOF_TAG);

                    Du_j = j + payloadLength;

                    // In authentication-only mode the clear payload goes into the additional
                    // authenticated data, together with the authentication key and control byte.
                    // The ciphertext passed to DecryptBouncy is empty, so GCM works only on the
                    // tag and that data.
                    add_AuthData = Additional_Authenticated_Data.generate(bytes.GetRange(j, payloadLength), SecurityType.AuthenticationOnly,
                        Authentication_Key.encryptionKey, receiverSC);

                    output = bouncy.DecryptBouncy
                        (add_AuthData.ToArray(), Initialization_Vector.ToArray(), Encryption_Key.encryptionKey.ToArray(), new List<byte>().ToArray(),
                        bytes.GetRange(Du_j, SIZEOF_TAG).ToArray());
                    // Authentication only: the APDU itself travels in clear between counter and tag.
                    output.PlainBytes = bytes.GetRange(j, payloadLength).ToArray();

                }
                // The three ifs test disjoint flag combinations, so at most one runs. If neither A
                // nor E is set, none runs and output stays the freshly constructed object.
                if (!receiverSC.A && receiverSC.E)
                {//2. only ciphering
                    // Without A there is no trailing tag, so only the 5 header bytes are
                    // subtracted and the rest is ciphertext. The tag argument here comes from a
                    // fixed hex string, not from the frame.
                    payloadLength = (int)length - (5);
                    add_AuthData = new List<byte>();
                    output = bouncy.DecryptBouncy(null, Initialization_Vector.ToArray(), Encryption_Key.encryptionKey.ToArray(),
                        bytes.GetRange(j, payloadLength).ToArray(),
                        Utility.FillBytesByHexString("0387BA79BDB9DF0E1349AE2A").ToArray());

                }
                if (receiverSC.A && receiverSC.E)
                {// 3.encrypted Command with GCM
                    // Same arithmetic as the A-only case: the trailing 12 bytes are the tag and
                    // the bytes before them are ciphertext.
                    payloadLength = (int)length - (5 + SIZEOF_TAG);

                    Du_j = j + payloadLength;

                    // With both flags set, the additional authenticated data is built from an
                    // empty list, so only the control byte and authentication key contribute.
                    add_AuthData = Additional_Authenticated_Data.generate(new List<byte>(), SecurityType.AuthenticatedEncryption,
                        Authentication_Key.encryptionKey, receiverSC);

                    output = bouncy.DecryptBouncy(add_AuthData.ToArray(), Initialization_Vector.ToArray(), Encryption_Key.encryptionKey.ToArray(),
                        bytes.GetRange(j, payloadLength).ToArray(), bytes.GetRange(Du_j, SIZEOF_TAG).ToArray());

                }

                // PlainBytes holds the decryption result in the E cases and the clear payload in
                // the A-only case.
                List<byte> PlainApdu = output.PlainBytes.ToList();

                return PlainApdu;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Same parsing and flag handling as DecryptServiceSpecificDed, except that the GCM key is
        /// chosen from Encryption_Keys by the key set the control byte signals.
        /// </summary>
        public static List<byte> DecryptServiceSpecificGlo
            (List<byte> bytes, List<GlobalKey> Encryption_Keys, GlobalKey Authentication_Key, string sysT)
        {

            try
            {
                //SetResponse-with-DataBlock, Get-Request-Next-Datablock
                APDU_TAG tag = (APDU_TAG)bytes[INDEX_APDU_TAG];

                int skip = 0;
                uint length = extractArrayLength(bytes, INDEX_LEN,
                    out skip);

                int i = INDEX_LEN + skip;
                Security_Control_Byte receiverSC = Security_Control_Byte.readByte(bytes[i]);

                GlobalKey Encryption_Key;
                // Any key set other than Unicast selects the broadcast key. If the list has no key
                // of that set, FirstOrDefault returns null, and the later read of encryptionKey
                // throws out of the method.
                if (receiverSC.keySet == Key_Set.Unicast)
                {
                    Encryption_Key = Encryption_Keys.FirstOrDefault(x => x.keySet == Key_Set.Unicast);
                }
                else
                {
                    Encryption_Key = Encryption_Keys.FirstOrDefault(x => x.keySet == Key_Set.Broadcast);
                }

                // The key is chosen while i still points at the control byte. From here on the
                // steps match the dedicated variant.
                i += SIZEOF_SC;
                byte[] ic = (bytes.GetRange(i, SIZEOF_IC)).ToArray();
                Array.Reverse(ic);
                uint receiverIC = BitConverter.ToUInt32(ic, 0);


                List<byte> Initialization_Vector = new List<byte>();

                Initialization_Vector.AddRange(Utility.FillBytesByHexString(sysT));


                // The counter bytes are taken from the frame again, not from the reversed copy.
                Initialization_Vector.AddRange(bytes.GetRange(i, SIZEOF_IC).ToArray());

                int j = i + SIZEOF_IC;

                int payloadLength;
                int Du_j;
                List<byte> add_AuthData;
                //sAA = Prefix (from challenger) | PassToChxt
                BouncyCastle bouncy = new BouncyCastle();
                AES_GCM_Decryption_Output output = new AES_GCM_Decryption_Output();

                // first time check the A and E
                if (receiverSC.A && !receiverSC.E)
                {//1. add_Aut_Data, GMAC, then PlainAPDU                                     
                    // Length minus control byte, counter and 12-byte tag, as in the dedicated
                    // variant.
                    payloadLength = (int)length - (5 + SIZEOF_TAG);

                    Du_j = j + payloadLength;

                    add_AuthData = Additional_Authenticated_Data.generate(bytes.GetRange(j, payloadLength), SecurityType.AuthenticationOnly,
                        Authentication_Key.encryptionKey, receiverSC);

                    output = bouncy.DecryptBouncy
                        (add_AuthData.ToArray(), Initialization_Vector.ToArray(), Encryption_Key.encryptionKey.ToArray(), new List<byte>().ToArray(),
                        bytes.GetRange(Du_j, SIZEOF_TAG).ToArray());
                    // Authentication only: the APDU itself travels in clear between counter and tag.
                    output.PlainBytes = bytes.GetRange(j, payloadLength).ToArray();

                }
                if (!receiverSC.A && receiverSC.E)
                {//2. only ciphering
                    // Encryption only: everything after the 5 header bytes is ciphertext.
                    payloadLength = (int)length - (5);
                    add_AuthData = new List<byte>();
                    output = bouncy.DecryptBouncy(null, Initialization_Vector.ToArray(), Encryption_Key.encryptionKey.ToArray(),
                        bytes.GetRange(j, payloadLength).ToArray(),
                        Utility.FillBytesByHexString("0387BA79BDB9DF0E1349AE2A").ToArray());

                }
                if (receiverSC.A && receiverSC.E)
                {// 3.encrypted Command with GCM
                    // Both flags set: the trailing 12 bytes are the tag and the bytes before them
                    // are ciphertext.
                    payloadLength = (int)length - (5 + SIZEOF_TAG);

                    Du_j = j + payloadLength;

                    add_AuthData = Additional_Authenticated_Data.generate(new List<byte>(), SecurityType.AuthenticatedEncryption,
                        Authentication_Key.encryptionKey, receiverSC);

                    output = bouncy.DecryptBouncy(add_AuthData.ToArray(), Initialization_Vector.ToArray(), Encryption_Key.encryptionKey.ToArray(),
                        bytes.GetRange(j, payloadLength).ToArray(),
                        bytes.GetRange(Du_j, SIZEOF_TAG).ToArray());

                }

                List<byte> PlainApdu = output.PlainBytes.ToList();

                return PlainApdu;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Second handshake: examine the bytes[0] to be Tag for cipher 
        /// /// This function first test the signaled SO: GMAC, decryption; then decide the
        /// sAA and K that should be used.
        /// CipheredApdu = (length + SO + IC + E(GCM),(secret))+ SC...
        /// initialization vector = SYS | IC
        /// sAA = (prefix (from sender to receiver) + Challenge)
        /// secondary_AKsAAKey is candidate key by the receiver that might be used.
        /// return bytes of plain of chiphered APDU.
        /// return computer challenge (ctos/challenge) in Second handshake.
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="systemTitle">in hex representation</param>
        /// <returns></returns>
        public static List<byte> DecryptGeneralDedCiphering
            (List<byte> bytes, DedicatedKey Encryption_Key, GlobalKey Authentication_Key, string sysT)
        {
            try
            {
                // No tag or length field precedes the control byte here. The whole list count
                // stands in for the length, and parsing starts at index 0.
                uint length = (uint)bytes.Count();
                int i = 0;
                Security_Control_Byte receiverSC = Security_Control_Byte.readByte(bytes[i]);
                i += SIZEOF_SC;
                byte[] ic = (bytes.GetRange(i, SIZEOF_IC)).ToArray();
                Array.Reverse(ic);
                uint receiverIC = BitConverter.ToUInt32(ic, 0);


                List<byte> Initialization_Vector = new List<byte>();

                Initialization_Vector.AddRange(Utility.FillBytesByHexString(sysT));

                Initialization_Vector.AddRange(bytes.GetRange(i, SIZEOF_IC).ToArray());

                int j = i + SIZEOF_IC;

                int payloadLength;
                int Du_j;
                List<byte> add_AuthData;
                //sAA = Prefix (from challenger) | PassToChxt
                BouncyCastle bouncy = new BouncyCastle();
                AES_GCM_Decryption_Output output = new AES_GCM_Decryption_Output();

                // first time check the A and E
                if (receiverSC.A && !receiverSC.E)
                {//1. add_Aut_Data, GMAC, then PlainAPDU                                     
                    // The list holds only control byte, counter, payload and tag, so the same
                    // subtraction holds. For example, a 50-byte list gives 33 payload bytes from
                    // index 5 and a tag at 38..49.
                    payloadLength = (int)length - (5 + SIZEOF_TAG);

                    Du_j = j + payloadLength;

                    add_AuthData = Additional_Authenticated_Data.generate(bytes.GetRange(j, payloadLength), SecurityType.AuthenticationOnly,
                        Authentication_Key.encryptionKey, receiverSC);

                    output = bouncy.DecryptBouncy
                        (add_AuthData.ToArray(), Initialization_Vector.ToArray(), Encryption_Key.encryptionKey.ToArray(), new List<byte>().ToArray(),
                        bytes.GetRange(Du_j, SIZEOF_TAG).ToArray());
                    // Authentication only: the APDU itself travels in clear between counter and tag.
                    output.PlainBytes = bytes.GetRange(j, payloadLength).ToArray();

                }
                if (!receiverSC.A && receiverSC.E)
                {//2. only ciphering
                    // Everything after the control byte and counter is treated as ciphertext.
                    payloadLength = (int)length - (5);
                    add_AuthData = new List<byte>();
                    output = bouncy.DecryptBouncy(null, Initialization_Vector.ToArray(), Encryption_Key.encryptionKey.ToArray(),
                        bytes.GetRange(j, payloadLength).ToArray(),
                        Utility.FillBytesByHexString("0387BA79BDB9DF0E1349AE2A").ToArray());

                }
                if (receiverSC.A && receiverSC.E)
                {// 3.encrypted Command with GCM
                    // Both flags set: the payload runs up to the 12-byte tag at the end of the
                    // list.
                    payloadLength = (int)length - (5 + SIZEOF_TAG);

                    Du_j = j + payloadLength;

                    add_AuthData = Additional_Authenticated_Data.generate(new List<byte>(), SecurityType.AuthenticatedEncryption,
                        Authentication_Key.encryptionKey, receiverSC);

                    output = bouncy.DecryptBouncy(add_AuthData.ToArray(), Initialization_Vector.ToArray(), Encryption_Key.encryptionKey.ToArray(),
                        bytes.GetRange(j, payloadLength).ToArray(), bytes.GetRange(Du_j, SIZEOF_TAG).ToArray());

                }
                return output.PlainBytes.ToList();
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// General-ciphering counterpart of DecryptServiceSpecificGlo. The frame starts at the
        /// control byte, and the global key is picked by its key set before parsing continues.
        /// </summary>
        public static List<byte> DecryptGeneralGloCiphering
            (List<byte> bytes, List<GlobalKey> Encryption_Keys, GlobalKey Authentication_Key, string sysT)
        {
            try
            {
                uint length = (uint)bytes.Count();
                int i = 0;
                Security_Control_Byte receiverSC = Security_Control_Byte.readByte(bytes[i]);

                GlobalKey Encryption_Key;
                // Unicast selects the unicast key; any other key set selects the broadcast key. A
                // null from FirstOrDefault surfaces later, when encryptionKey is read.
                if (receiverSC.keySet == Key_Set.Unicast)
                {
                    Encryption_Key = Encryption_Keys.FirstOrDefault(x => x.keySet == Key_Set.Unicast);
                }
                else
                {
                    Encryption_Key = Encryption_Keys.FirstOrDefault(x => x.keySet == Key_Set.Broadcast);
                }

                i += SIZEOF_SC;
                byte[] ic = (bytes.GetRange(i, SIZEOF_IC)).ToArray();
                Array.Reverse(ic);
                uint receiverIC = BitConverter.ToUInt32(ic, 0);


                List<byte> Initialization_Vector = new List<byte>();

                Initialization_Vector.AddRange(Utility.FillBytesByHexString(sysT));

                Initialization_Vector.AddRange(bytes.GetRange(i, SIZEOF_IC).ToArray());

                int j = i + SIZEOF_IC;

                int payloadLength;
                int Du_j;
                List<byte> add_AuthData;
                //sAA = Prefix (from challenger) | PassToChxt
                BouncyCastle bouncy = new BouncyCastle();
                AES_GCM_Decryption_Output output = new AES_GCM_Decryption_Output();

                // first time check the A and E
                if (receiverSC.A && !receiverSC.E)
                {//1. add_Aut_Data, GMAC, then PlainAPDU                                     
                    payloadLength = (int)length - (5 + SIZEOF_TAG);

                    Du_j = j + payloadLength;

                    add_AuthData = Additional_Authenticated_Data.generate(bytes.GetRange(j, payloadLength), SecurityType.AuthenticationOnly,
                        Authentication_Key.encryptionKey, receiverSC);

                    output = bouncy.DecryptBouncy
                        (add_AuthData.ToArray(), Initialization_Vector.ToArray(), Encryption_Key.encryptionKey.ToArray(), new List<byte>().ToArray(),
                        bytes.GetRange(Du_j, SIZEOF_TAG).ToArray());
                    // Authentication only: the APDU itself travels in clear between counter and tag.
                    output.PlainBytes = bytes.GetRange(j, payloadLength).ToArray();

                }
                if (!receiverSC.A && receiverSC.E)
                {//2. only ciphering
                    payloadLength = (int)length - (5);
                    add_AuthData = new List<byte>();
                    output = bouncy.DecryptBouncy(null, Initialization_Vector.ToArray(), Encryption_Key.encryptionKey.ToArray(),
                        bytes.GetRange(j, payloadLength).ToArray(),
                        Utility.FillBytesByHexString("0387BA79BDB9DF0E1349AE2A").ToArray());

                }
                if (receiverSC.A && receiverSC.E)
                {// 3.encrypted Command with GCM
                    payloadLength = (int)length - (5 + SIZEOF_TAG);

                    Du_j = j + payloadLength;

                    add_AuthData = Additional_Authenticated_Data.generate(new List<byte>(), SecurityType.AuthenticatedEncryption,
                        Authentication_Key.encryptionKey, receiverSC);

                    output = bouncy.DecryptBouncy(add_AuthData.ToArray(), Initialization_Vector.ToArray(), Encryption_Key.encryptionKey.ToArray(),
                        bytes.GetRange(j, payloadLength).ToArray(),
                        bytes.GetRange(Du_j, SIZEOF_TAG).ToArray());

                }
                // Returns the decrypted bytes as they are; this method does not inspect their
                // content.
                List<byte> PlainC_toS_CHLG = output.PlainBytes.ToList();

                return PlainC_toS_CHLG;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Decodes a BER-style length at indexIn. A byte below 0x80 is the length itself; otherwise
        /// its low 7 bits give how many big-endian bytes follow, from 1 to 4. sizeBytes is the
        /// total number of bytes consumed, including the first. A result of 0 with sizeBytes -1
        /// means an unsupported count or a read past the end of the list.
        /// </summary>
        private static uint extractArrayLength(List<byte> bytes, Int32 indexIn, out int sizeBytes)
        {
            try
            {
                byte b = bytes[indexIn];
                if (TestBit(b, 7))
                {
                    b = ClearBit(b, 7);
                    byte[] temp = new byte[4];
                    switch (b)
                    {
                        case 1:
                            {
                                sizeBytes = 2;
                                // One following byte: 81 C8 gives 200 with sizeBytes 2.
                                temp = bytes.GetRange((indexIn + 1), (sizeBytes - 1)).ToArray();
                                return temp[0];
                            }
                        case 2:
                            {
                                sizeBytes = 3;
                                temp = bytes.GetRange((indexIn + 1), (sizeBytes - 1)).ToArray();
                                // Reversed so that BitConverter reads big-endian on a
                                // little-endian host: 82 01 2C gives 300.
                                Array.Reverse(temp);
                                return BitConverter.ToUInt16(temp, 0);
                            }
                        case 3:
                            {
                                sizeBytes = 4;
                                temp = bytes.GetRange((indexIn + 1), (sizeBytes - 1)).ToArray();
                                // Three bytes are combined by shifts, since BitConverter has no
                                // 3-byte read: 83 01 00 00 gives 65536.
                                return (uint)((temp[0] << 16) | (temp[1] << 8) | temp[2]);
                            }
                        case 4:
                            {
                                sizeBytes = 5;
                                temp = bytes.GetRange((indexIn + 1), (sizeBytes - 1)).ToArray();
                                Array.Reverse(temp);
                                return BitConverter.ToUInt32(temp, 0);
                            }
                        // A count of 0 or above 4, such as 80 or 85, is not decoded.
                        default:
                            sizeBytes = -1;
                            return 0;
                    }
                }
                else
                {
                    // Short form: 30 is a length of 48 and occupies one byte.
                    sizeBytes = 1;
                    return b;
                }
            }
            catch (Exception e)
            {
                sizeBytes = -1;
                return 0;
            }
        }
    }
}
