using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Contracts;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Core.Classes.Class17Components;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using Hes.Models;
using Hes.Models.MeterDisconnectionMechanisms;
using Mqtt.Models;
using Mqtt.Models.BaseDataChidren.SolrifenPushChildren;
using Velvovik.ApplicationLayer;
using Velvovik.ApplicationLayer.ApplicationLayerFrameChildren;
using Velvovik.ApplicationLayer.Components.DataUnitFrames;
using Velvovik.DataLink;
using Xunit;

namespace HeadEnd.Tests
{
    /// <summary>
    /// The models other parts stand on: the Velvovik link frame, the connected-meter
    /// registry (Hes.Models) and the MQTT push payloads (Mqtt.Models).
    /// </summary>
    public class ModelsTests
    {
        [Fact]
        public void ConfirmationFrameBuildsAndParsesBack()
        {
            var bytes = new DataLinkFrameBuilder().createConfirmationDenial("1234567890", 0x65).toByteList();

            // start, length 18 (<<2 | 2) twice, start, control, address pair-swapped,
            // afn 0 seq 65 | DA DT 00 00 04 00 | request afn 2 | 00 00 04 00 | err 0, checksum, end
            Assert.Equal("684A004A00680B3412785690" + "0065" + "00000400" + "02" + "00000400" + "00" + "1E16",
                bytes.ToArray().ConvertToHexStringWithout());

            var frame = DataLinkFrameFormat.fillByBytes(bytes.ToList());
            Assert.Equal(18, frame.length.value);
            Assert.Equal(0x0B, frame.controlDomain);
            Assert.Equal("1234567890", frame.address);
            var confirmation = (ConfirmationDenial)frame.applicationLayer;
            Assert.Equal(ApplicationLayerFrame.Afn.Confirmation_denied, confirmation.afn);
            Assert.Equal(0x65, confirmation.frameSequenceField);
            Assert.Equal(ApplicationLayerFrame.Afn.LinkInterfaceDetection, confirmation.confirmationDenialDataFrame.requestAfn);
            Assert.Equal(DataFrameConfirmationDenial.Err.correct, confirmation.confirmationDenialDataFrame.err);
        }

        [Fact]
        public void ConnectedMetersFindByNameRefuseADuplicateAndDropOnDisconnect()
        {
            const string name = "TST0000012345678";
            var first = new DlmsCosemMeter { LogicalDeviceName = new COSEMLogicalDeviceName(name) };
            var second = new DlmsCosemMeter { LogicalDeviceName = new COSEMLogicalDeviceName(name) };
            try
            {
                ConnectedMeters.AddMeter(first);
                ConnectedMeters.AddMeter(second);
                Assert.Same(first, ConnectedMeters.getByName(name));
                Assert.Same(first, ConnectedMeters.GetMeter(new Meter { Name = name }));

                // a meter syncing again under the same name replaces the one held
                ConnectedMeters.UpdateTheConnectedMeters(second, false);
                Assert.Same(second, ConnectedMeters.getByName(name));
                // a late disconnect of the replaced meter leaves the one held alive
                new DisposingMechanism(first).onDisconnect();
                Assert.Same(second, ConnectedMeters.getByName(name));
                Assert.True(second.isMeterAlive);

                new DisposingMechanism(second).onDisconnect();
                Assert.Null(ConnectedMeters.getByName(name));
                Assert.False(second.isMeterAlive);
            }
            finally
            {
                ConnectedMeters.RemoveTheDiconnectedMeterSockets(first);
            }
        }

        [Fact]
        public void AConcentratorThatDropsIsRemovedAndDisposed()
        {
            const string name = "LYECIR0150000399";
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var far = new TcpClient())
            {
                far.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                far.ReceiveTimeout = 5000;
                var saps = new AsslistType { asslist_elements = new[] { new asslist_element { SAP = 1, logicalDeviceName = name }, new asslist_element { SAP = 17, logicalDeviceName = "LYE0040775004499" } } };
                // as the LYE listener's meter hands itself on to the concentrator its SAP list names
                var dc = new MeterFactory().createDc(listener.AcceptSocket(), new MeterInformationManager(), saps, "LYE");
                listener.Stop();
                ConnectedMeters.AddMeter(dc);
                Assert.Same(dc, ConnectedMeters.getByName(name));

                dc.onDisconnect();

                Assert.Null(ConnectedMeters.getByName(name));
                Assert.False(dc.isMeterAlive);
                // its connection is shut
                Assert.Equal(0, far.GetStream().Read(new byte[1], 0, 1));
            }
        }

        [Fact]
        public void PushedDataJsonBecomesXmlForTheMaster()
        {
            // a data push (any register but the event log 0.0.99.98.7.255), as the push handler reads it
            const string json = "{\"dcuSerialNo\":\"DCU0001\",\"meterSerialNo\":\"12345678\",\"type\":\"data\",\"RegisterCode\":\"1.0.1.8.0.255\"," +
                "\"registerValues\":[{\"formattedRegisterObisCode\":\"1.0.1.8.0.255\",\"formattedValue\":\"123.45\",\"attributeId\":2}," +
                "{\"formattedRegisterObisCode\":\"0.0.96.3.10.255\",\"formattedValue\":\"true\",\"attributeId\":2}]}";

            var converted = BaseData.jsonStringToTlv<SolrifenPushedData>(json);
            Assert.Equal(Data_Formats.Data.structure, converted.Item1.Type);

            var root = XDocument.Parse(converted.Item2).Root;
            Assert.Equal("Struct", root.Name.LocalName);
            var vals = root.Descendants("Val").ToList();
            // serial number, the register as a logical name, then each value with its register; "true" becomes 1
            Assert.Equal(new[] { "12345678", "0100010800FF", "123.45", "1" }, vals.Select(v => v.Value));
            Assert.Equal(new[] { "0100010800FF", "000060030AFF" }, vals.Skip(2).Select(v => (string)v.Attribute("ObisCode")));
        }
    }
}
