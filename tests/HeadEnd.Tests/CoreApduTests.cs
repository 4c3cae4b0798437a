/*
 * Checks the APDU layer at byte level. Requests built from descriptors are serialised with
 * toByteList and compared as hex; captured response bytes go through CommandReader from a
 * MemoryStream and are cast to the expected response type. AARQ encodings are searched for key
 * substrings rather than matched whole, and a glo-ciphered GET is encrypted and then decrypted
 * back to its plain encoding. Hex (imported statically from FoundationTests) and HexOf convert
 * between strings and bytes, so every expected value is uppercase hex without separators. The
 * tests share only the read-only Invoke value and keep no state between them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Ciphering.AesGcmManagement;
using DALRETEC.Atomic.Ciphering.Model;
using DALRETEC.Atomic.Ciphering.Model.Keys;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Core.Command;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARQ;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using DALRETEC.Atomic.Core.EncryptDecryptManager;
using DALRETEC.Atomic.Core.Model;
using Xunit;
using static Contracts.Enums;
using static HeadEnd.Tests.FoundationTests;

namespace HeadEnd.Tests
{
    /// <summary>
    /// The DLMS/COSEM APDU layer (DALRETEC.Atomic.Core): requests encode, responses decode, associations, ciphering.
    /// </summary>
    public class CoreApduTests
    {
        /// <summary>
        /// Invoke id 1, confirmed, high priority is shared by all three encodings in
        /// GetSetAndActionRequestsEncode, so changing it changes every expected string there.
        /// </summary>
        static readonly InvokeID_and_priority Invoke = new InvokeID_and_priority(1, Service_class.CONFIRMED, Priority.HIGH);

        /// <summary>
        /// Copies the sequence to an array first, so List&lt;byte&gt; encodings and byte arrays
        /// yield the same uppercase hex text.
        /// </summary>
        static string HexOf(IEnumerable<byte> bytes) => bytes.ToArray().ConvertToHexStringWithout();

        [Fact]
        public void GetSetAndActionRequestsEncode()
        {
            // The logical name is given as a 12-digit hex string and appears verbatim in the
            // expected encoding, between the class id and the attribute index.
            var get = new Get_Request_Normal(Invoke, new Cosem_Attribute_Descriptor(3, "0100010800FF", 2), null, null);
            Assert.Equal("C001C100030100010800FF0200", HexOf(get.toByteList()));

            // The TLV carries the type, a length of 2 and a ushort value, so the value's width
            // matches long_unsigned and its two bytes end the expected string.
            var set = new Set_Request_Normal(Invoke, new Cosem_Attribute_Descriptor(8, "0000010000FF", 2),
                Data_Formats.Data.long_unsigned, new TLV(Data_Formats.Data.long_unsigned, 2, (ushort)0x1234), null, null);
            Assert.Equal("C101C100080000010000FF0200121234", HexOf(set.toByteList()));

            var action = new Action_Request_Normal(Invoke, new Cosem_Method_Descriptor(70, "0000600300FF", 1),
                new TLV(Data_Formats.Data.integer, 1, (sbyte)0));
            Assert.Equal("C301C100460000600300FF01010F00", HexOf(action.toByteList()));
        }

        [Fact]
        public async Task GetResponseDecodesToTlv()
        {
            // read_APDU returns a base type; the cast throws if the bytes decode to another
            // response kind, which fails the test before any assert.
            var reader = new CommandReader(new MemoryStream(Hex("C401C1000600000457")));
            var response = (Get_Response_Normal___Data)await reader.read_APDU(null);

            Assert.Equal(Data_Formats.Data.double_long_unsigned, response.tlv.Type);
            Assert.Equal(1111u, System.Convert.ToUInt32(response.tlv.val));
        }

        [Fact]
        public async Task GetResponseDataBlocksCombineToTlv()
        {
            // last block, block 1, raw data: the A-XDR of double-long-unsigned 1111
            var block = await new CommandReader(new MemoryStream(Hex("C402C1010000000100050600000457"))).read_APDU(null);
            // Combines a list holding only the single, last block into one raw-data response,
            // whose TLV is then checked like a normal get response.
            var combined = (Get_Response_With_DataBlock___raw_data)new CommandReader().Combine_Get_Response_With_DataBlock(
                new List<XDLMS_APDU> { (XDLMS_APDU)block }, TAG.Get_Request_Normal);

            Assert.Equal(1111u, System.Convert.ToUInt32(combined.tlv.val));
        }

        [Fact]
        public void AarqEncodesForEachSecurityLevelAndAareDecodes()
        {
            var plain = new AssociationModel();
            plain.setApplicationContextName(ApplicationContextNameEnum.Logical_Name_Referencing_No_Ciphering);
            var none = new AARQ_NoSecurity(plain).toByteList();
            // Only the first byte and one substring are checked, so other parts of the AARQ may
            // change without failing here.
            Assert.Equal(0x60, none[0]);
            Assert.Contains("A109060760857405080101", HexOf(none));

            // The same model is reused for LLS, so the no-security AARQ above was built before the
            // password was set.
            plain.AuthenticationValue = System.Text.Encoding.ASCII.GetBytes("12345678").ToList();
            var lls = HexOf(new AARQ_LLS(plain, "4D4D4D0000000001").toByteList());
            Assert.Contains("60857405080201", lls);             // low-level security mechanism
            Assert.Contains("3132333435363738", lls);           // the password

            var hlsModel = new AssociationModel();
            // The two lambdas returning true select the ciphered logical-name context that the
            // first Contains below checks for.
            hlsModel.setApplicationContextName(() => true, () => true);
            hlsModel.MechanismNames = MechanismNamesEnum.Cosem_High_Level_Security_Mechanism_Name_Using_GMAC;
            hlsModel.AuthenticationValue = Hex("0102030405060708").ToList();
            var hls = HexOf(new AARQ_HLS(hlsModel, "4D4D4D0000000001").toByteList());
            Assert.Contains("A109060760857405080103", hls);     // LN with ciphering
            Assert.Contains("A60A04084D4D4D0000000001", hls);   // calling AP title
            Assert.Contains("60857405080205", hls);             // HLS GMAC

            // AARE: LN no ciphering, accepted, no diagnostic, then the initiate response
            var aare = new CommandReader().readAARE_Apdu(Hex("6129A109060760857405080101A203020100A305A103020100BE10040E0800065F1F040000181F04000007").ToList());
            Assert.Equal(AssociationResultEnum.Accepted, aare.AssociationResult.AssociationResultEnum);
        }

        /// <summary>
        /// Gives encryption a fixed server system title; the same eight bytes are passed as hex to
        /// DecryptServiceSpecificGlo, so the two must be changed together.
        /// </summary>
        class GreenBookTitle : ServerSystemTitle
        {
            public override SystemTitle getServerSystemTitle() => new SystemTitle(Utility.FillBytesByHexString("4D4D4D0000BC614E"));
        }

        [Fact]
        public void GloCipheredApduEncryptsAndDecryptsBack()
        {
            var ek = new GlobalKey(EnumsKeyManagement.Key_Set.Unicast, Utility.FillBytesByHexString("000102030405060708090A0B0C0D0E0F"));
            var ak = new GlobalKey(EnumsKeyManagement.Key_Set.Unicast, Utility.FillBytesByHexString("D0D1D2D3D4D5D6D7D8D9DADBDCDDDEDF"));
            var counter = new InvocationCounter();
            // The expected frame carries 01234567, one above the value set here, so the counter is
            // advanced before the frame is ciphered.
            counter.SetIC(0x01234566);
            var get = new Get_Request_Normal(new InvokeID_and_priority(0, Service_class.UNCONFIRMED, Priority.NORMAL),
                new Cosem_Attribute_Descriptor(8, "0000010000FF", 2), null, null);

            // The whole frame is compared, so any change to the keys, counter, title, security
            // type or request changes the expected bytes.
            var ciphered = AES_GCM_Encryption_Manager.Encrypt(get, counter, EnumsKeyManagement.SecurityType.AuthenticatedEncryption, ek, ak, new GreenBookTitle());
            Assert.Equal("C81E3001234567411312FF935A47566827C467BC7D825C3BE4A77C3FCC056B6B", HexOf(ciphered));

            var plain = AES_GCM_Encryption_Manager_Decrypt(ciphered, ek, ak);
            // The round trip must give back exactly the unciphered request encoding.
            Assert.Equal(HexOf(get.toByteList()), HexOf(plain));
        }

        /// <summary>
        /// Decrypts with a one-key list and the same fixed title that GreenBookTitle supplies.
        /// </summary>
        static List<byte> AES_GCM_Encryption_Manager_Decrypt(List<byte> ciphered, GlobalKey ek, GlobalKey ak) =>
            AES_GCM_Decryption_Manager.DecryptServiceSpecificGlo(ciphered, new List<GlobalKey> { ek }, ak, "4D4D4D0000BC614E");
    }
}
