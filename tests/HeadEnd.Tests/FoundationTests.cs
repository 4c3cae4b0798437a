using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DALRETEC.Atomic.Core.Command;
using Contracts;
using DALRETEC.Atomic.Ciphering.Libs;
using ParsersAndDecoders;
using Xunit;

namespace HeadEnd.Tests
{
    /// <summary>
    /// The rules the foundation parts (Contracts, DALRETEC.Atomic.Ciphering, ParsersAndDecoders) give every job: hex/ASCII/bit conversions,
    /// the DLMS date-time encoding, TLV to and from XML and A-XDR, and AES-GCM.
    /// </summary>
    public class FoundationTests
    {
        internal static byte[] Hex(string s) => Utility.FillBytesByHexString(s).ToArray();

        [Fact]
        public void HexAsciiAndBitConversionsRoundTrip()
        {
            var bytes = Utility.FillBytesByHexString("00a1FF");
            Assert.Equal(new byte[] { 0x00, 0xA1, 0xFF }, bytes);
            Assert.Equal("00A1FF", bytes.ToArray().ConvertToHexStringWithout());
            Assert.Equal("ABC", Utility.ConvertHexStrToAsciiStr("414243"));
            Assert.Equal("ABC", Utility.ConvertToAsciiString(Utility.FillBytesbyAsciiString("ABC").ToArray()));

            // bit 0 is the lowest bit, as the security control byte uses it
            byte b = Utility.SetBit(0, 4);
            Assert.Equal(0x10, b);
            Assert.True(Utility.TestBit(b, 4));
            Assert.False(Utility.TestBit(Utility.ClearBit(b, 4), 4));
            Assert.Equal(0x0A, Utility.GetLowerNibble(0xBA));
            Assert.Equal(0x0B, Utility.GetHigherNibble(0xBA));
        }

        [Fact]
        public void GregorianDateTimeEncodesToTwelveDlmsBytes()
        {
            var dt = HE_DatetimeWildCarded.Parse("year=2024;month=03;dayOfMonth=20;hour=13;minute=5;second=9", HE_DatetimeWildCarded.GregorianJalali.Gregorian);
            var data = dt.toDATA();

            // the octet-string length, then year (high byte first), month, day, day of week, hh mm ss
            Assert.Equal(13, data.Count);
            Assert.Equal(new byte[] { 0x0C, 0x07, 0xE8, 0x03, 0x14 }, data.Take(5));
            Assert.Equal(new byte[] { 13, 5, 9 }, data.Skip(6).Take(3));
        }

        [Fact]
        public void RequestXmlBecomesAxdrAndAResponseBecomesXml()
        {
            // the master's XML for a value to write becomes the meter's A-XDR bytes
            const string xml = "<Struct Sub=\"2\"><Simple Type=\"long_unsigned\"><Val>258</Val></Simple>" +
                               "<Simple Type=\"unsigned\"><Val>7</Val></Simple></Struct>";
            var tlv = XmlParserToTlv.FillTLVsByXmlString(xml).Single();
            var axdr = TlvAxdr.TLV_toDATA(tlv);
            Assert.Equal(new byte[] { 0x02, 0x02, 0x12, 0x01, 0x02, 0x11, 0x07 }, axdr);

            // the same bytes read back from a meter become XML for the master
            var reader = new BigEndianReader(new MemoryStream(axdr.Skip(1).ToArray()));
            var read = new TLV_Reader(reader, Data_Formats.Data.structure).readAxdr(Data_Formats.Data.structure);
            var writer = new TlvToXml();
            writer.MakeDataXml(read);
            var back = XDocument.Parse(writer.genreate()).Root;
            Assert.Equal("Struct", back.Name.LocalName);
            Assert.Equal(new[] { "258", "7" }, back.Elements("Simple").Select(s => s.Element("Val").Value));
        }

        [Fact]
        public void AesGcmEncryptsAKnownFrameAndDecryptsItBack()
        {
            // NIST GCM test case 4; DLMS keeps the first 12 bytes of the tag
            byte[] key = Hex("feffe9928665731c6d6a8f9467308308"), iv = Hex("cafebabefacedbaddecaf888");
            byte[] plain = Hex("d9313225f88406e5a55909c5aff5269a86a7a9531534f7da2e4c303d8a318a721c3c0c95956809532fcf0e2449a6b525b16aedf5aa0de657ba637b39");
            byte[] aad = Hex("feedfacedeadbeeffeedfacedeadbeefabaddad2");

            var enc = new AES_GCM().Encrypt(plain, aad, iv, key);
            Assert.Equal("42831EC2217774244B7221B784D0D49CE3AA212F2C02A4E035C17E2329ACA12E21D514B25466931C7D8F6A5AAC84AA051BA30B396A0AAC973D58E091", enc.CipheredBytes.ConvertToHexStringWithout());
            Assert.Equal("5BC94FBC3221A5DB94FAE95A", enc.AuthenticationTag.ConvertToHexStringWithout());

            var dec = new BouncyCastle().DecryptBouncy(aad, iv, key, enc.CipheredBytes, enc.AuthenticationTag);
            Assert.Equal(plain, dec.PlainBytes);

            var badTag = (byte[])enc.AuthenticationTag.Clone();
            badTag[0] ^= 1;
            Assert.ThrowsAny<Exception>(() => new BouncyCastle().DecryptBouncy(aad, iv, key, enc.CipheredBytes, badTag));
        }
    }
}
