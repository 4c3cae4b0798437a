/*
 * Static test helpers that build DLMS/COSEM objects from fixed hex key material; testDecrypt is
 * the one that returns a computed value, turning a hex ciphertext into decrypted hex. Each method
 * creates a unicast GlobalKey and a broadcast GlobalKey from fixed hex strings. Most methods also
 * write ConfigurableConsts.SERVER_SYSTEM_TITLE, a static setting that outlives the call, so the
 * value stored by the last method run stays in place for any later call.
 */
using DALRETEC.Atomic.Ciphering.AesGcmManagement;
using static DALRETEC.Atomic.Ciphering.Model.EnumsKeyManagement;
using DALRETEC.Atomic.Ciphering.Model.Keys;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using DALRETEC.Atomic.Core.EncryptDecryptManager;
using Contracts;
using static Contracts.Enums;
using System.Collections.Generic;

namespace DALRETEC.Atomic.BusinessLogic
{
    public class CipherTest
    {
        public static string testEncrypt1()
        {

            GlobalKey globalUnicastKey = new GlobalKey(Key_Set.Unicast, Utility.FillBytesByHexString("000102030405060708090A0B0C0D0E0F"));
            GlobalKey globalBroadcastKey = new GlobalKey(Key_Set.Broadcast, Utility.FillBytesByHexString("D0D1D2D3D4D5D6D7D8D9DADBDCDDDEDF"));

            InvokeID_and_priority invokeIdPriority = new InvokeID_and_priority(0, Service_class.UNCONFIRMED, Priority.NORMAL);//Normal Get
            Get_Request_Normal get_Request_Normal = new Get_Request_Normal(invokeIdPriority, new Cosem_Attribute_Descriptor(8, "0000010000FF", 2), null, null);//Normal Get

            return "oLala";
        }

        public static string testDecrypt(string inp)
        {

            GlobalKey globalUnicastKey = new GlobalKey(Key_Set.Unicast, Utility.FillBytesByHexString("000102030405060708090A0B0C0D0E0F"));
            GlobalKey globalBroadcastKey = new GlobalKey(Key_Set.Broadcast, Utility.FillBytesByHexString("D0D1D2D3D4D5D6D7D8D9DADBDCDDDEDF"));

            // The server system title is stored globally here, and the same title string is also
            // passed straight into the decryption call below.
            ConfigurableConsts.SERVER_SYSTEM_TITLE = "4541416750989683";

            // The caller's hex text is parsed into bytes, which is the form the decryption manager
            // takes.
            List<byte> inputList = Utility.FillBytesByHexString(inp);
            // Only the unicast key is placed in the key list, and the broadcast key is passed
            // separately; the decrypted bytes are turned back into a hex string for the return
            // value.
            List<byte> decrypt = AES_GCM_Decryption_Manager.DecryptServiceSpecificGlo(inputList, new List<GlobalKey>() { globalUnicastKey }, globalBroadcastKey, "4541416750989683");
            return Utility.ConvertToHexString(decrypt.ToArray());
        }


        internal static string testEncrypt2()
        {
            ConfigurableConsts.SERVER_SYSTEM_TITLE = "4D4D4D0000BC614E";
            // The invocation counter is created and set on a fresh instance right after the system
            // title is stored.
            InvocationCounter ic = new InvocationCounter();
            ic.SetIC(19088742);
            GlobalKey globalUnicastKey = new GlobalKey(Key_Set.Unicast, Utility.FillBytesByHexString("000102030405060708090A0B0C0D0E0F"));
            GlobalKey globalBroadcastKey = new GlobalKey(Key_Set.Broadcast, Utility.FillBytesByHexString("D0D1D2D3D4D5D6D7D8D9DADBDCDDDEDF"));


            int proposed_conformance_version = 6;
            // The conformance value is built from three raw bytes rather than from named flags.
            Conformance proposed_conformance = Conformance.FillByBytes(new List<byte> { 0x0, 0x7E, 0x1F });
            // Arguments are positional; the version is held as an int and cast to byte, which is
            // lossless for 6.
            InitiateRequest initiateRequest = new InitiateRequest((byte)proposed_conformance_version, proposed_conformance, 1200, Utility.FillBytesByHexString("00112233445566778899AABBCCDDEEFF"),
                false, null);

            // The request is serialized to a byte list and rendered as hex.
            string hexInitiateRequest = Utility.ConvertToHexStringWithout(initiateRequest.toByteList().ToArray());

            return "oLala";
        }

        internal static string testEncryptBug()
        {

            ConfigurableConsts.SERVER_SYSTEM_TITLE = "4541416750989683";

            InvocationCounter ic = new InvocationCounter();
            ic.SetIC(1735);
            GlobalKey globalUnicastKey = new GlobalKey(Key_Set.Unicast, Utility.FillBytesByHexString("000102030405060708090A0B0C0D0E0F"));
            GlobalKey globalBroadcastKey = new GlobalKey(Key_Set.Broadcast, Utility.FillBytesByHexString("D0D1D2D3D4D5D6D7D8D9DADBDCDDDEDF"));

            // In each TLV the second argument equals the child count for the structure (four
            // children) and the character count of the hex text for the octet string (12).
            TLV tfields1 = new TLV(Data_Formats.Data.structure, 4, new TLV[]{
                new TLV(Data_Formats.Data.long_unsigned, 2, 1),
                new TLV(Data_Formats.Data.octet_string, 12, "0000616100ff"),
                new TLV(Data_Formats.Data.integer, 1,2),
                new TLV(Data_Formats.Data.long_unsigned, 2,  0),
            });

            // Identical to tfields1 except for the octet-string value.
            TLV tfields2 = new TLV(Data_Formats.Data.structure, 4, new TLV[]{
                new TLV(Data_Formats.Data.long_unsigned, 2, 1),
                new TLV(Data_Formats.Data.octet_string, 12, "0000616200ff"),
                new TLV(Data_Formats.Data.integer, 1,2),
                new TLV(Data_Formats.Data.long_unsigned, 2,  0),
            });


            // The response wraps both structures in an array TLV whose count argument, 2, matches
            // its two elements; the invoke-id/priority byte is given raw as 0xc0.
            Get_Response_Normal___Data getResponseNormal = new Get_Response_Normal___Data
            {
                data = Data_Formats.Data.array,
                invokeID_and_priority = new InvokeID_and_priority(0xc0),
                result = Get_Data_Result.DATA,
                tlv = new TLV(Data_Formats.Data.array, 2, new TLV[] { tfields1, tfields2 })
            };

            // The whole response is serialized so its encoded bytes can be inspected as hex.
            string hexgetResponseNormal = Utility.ConvertToHexStringWithout(getResponseNormal.toByteList().ToArray());

            return "Olala";
        }
    }
}
