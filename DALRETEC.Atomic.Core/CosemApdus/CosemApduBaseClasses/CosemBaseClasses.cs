/*
 * Holds the parts that COSEM request and response PDUs are built from: attribute and method
 * descriptors, selective-access parameters, invoke-id and priority words, block-transfer headers,
 * and decoded name and error fields. The static create* factories copy Contracts types into these
 * classes, and toByteList or toDATA then serialise them. Cosem_Attribute_Descriptor_With_Selection
 * appends a Range_descriptor or Entry_Descriptor after the descriptor bytes, and Range_descriptor
 * in turn nests Capture_Object_Definition encodings. On little-endian hosts, multi-byte integers
 * are written most significant byte first, either by picking BitConverter bytes in order or by
 * reversing them. The FillByBytes methods work the other way and read fields out of received
 * bytes.
 */
using System.Collections.Generic;
using Contracts;
using static Contracts.Enums;
using ParsersAndDecoders;
using static DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.HeadEndClasses;
using System.Linq;
using System;


namespace DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses
{
    /// <summary>
    /// Identifies one captured value by class id, logical name, attribute index and data index.
    /// toDATA encodes it as a four-element structure, which is the form Range_descriptor uses for
    /// its restricting object and for each selected value.
    /// </summary>
    public class Capture_Object_Definition
    {
        public ushort class_id { get; set; }
        public string logical_name { get; set; }
        public sbyte attribute_index { get; set; }
        public ushort data_index { get; set; }
        public Contracts.TLV.ReadingType_HE_MDM readingtype { get; set; }

        public const byte Length_CaptureObjectDefinition = 4;
        public const byte length_Logical_name = 6;

        public Capture_Object_Definition (Capture_Object_Definition c)
        {
            this.class_id = c.class_id;
            this.logical_name = c.logical_name;
            this.attribute_index = c.attribute_index;
            this.data_index = c.data_index;
            this.readingtype = c.readingtype;
        }
        public Capture_Object_Definition()
        {
        }

        /// <summary>
        /// Copies a Contracts.Capture_Definition field by field and narrows class_id and data_index
        /// to ushort. Any exception inside, such as a NullReferenceException from a null argument,
        /// is replaced by a plain Exception with a fixed message and no inner exception.
        /// </summary>
        public static Capture_Object_Definition createCapture_Object_Definition(Contracts.Capture_Definition c)
        {
            try
            {
                Capture_Object_Definition capture_Object_Definition = new Capture_Object_Definition();
                capture_Object_Definition.attribute_index = c.attributeOrMethod_index;
                capture_Object_Definition.class_id = (ushort)c.class_id;
                capture_Object_Definition.data_index = (ushort)c.data_index;
                capture_Object_Definition.logical_name = c.logical_name;
                capture_Object_Definition.readingtype = c.readingtype;
                return capture_Object_Definition;
            }
            catch (Exception)
            {
                throw new Exception("Capture_Object_Definition Problem");
            }
        }
        /// <summary>
        /// Writes the structure tag and the element count 4, then the four fields in the order
        /// class id, logical name, attribute index, data index. The count must stay equal to the
        /// number of AddRange calls below. The logical name's string length, cast to byte, is
        /// passed as its length argument.
        /// </summary>
        public List<byte> toDATA()
        {
            List<byte> tlv = new List<byte>();
            try
            {
                tlv.Add((byte)Data_Formats.Data.structure);
                tlv.Add((byte)4);
   
                tlv.AddRange(DataFormatsByteManipulations.SimpleDataTypesToDATA(Data_Formats.SimpleDataTypes.long_unsigned, this.class_id, 0));
                tlv.AddRange(DataFormatsByteManipulations.SimpleDataTypesToDATA(Data_Formats.SimpleDataTypes.octet_string, this.logical_name, (byte)this.logical_name.Length));
                tlv.AddRange(DataFormatsByteManipulations.SimpleDataTypesToDATA(Data_Formats.SimpleDataTypes.integer, this.attribute_index, 0));
                tlv.AddRange(DataFormatsByteManipulations.SimpleDataTypesToDATA(Data_Formats.SimpleDataTypes.long_unsigned, this.data_index, 0));
                
            }
            catch (Exception e)
            {
                throw e;
            }
            return tlv;
        }
    }
    /// <summary>
    /// Addresses one attribute of one object. toByteList writes two class-id bytes, then the bytes
    /// Utility.FillBytesByHexString produces from instance_id, then one attribute-id byte.
    /// </summary>
    public class Cosem_Attribute_Descriptor
    {
        public ushort class_id; // 2 octets
        public string instance_id; // Always 6 octets
        public sbyte attribute_id; // I think always 1 byte!
        public const int COSEM_INSTANCEID_LENGTH = 6;// this Must be 6-byte Length
        /// <summary>
        /// Accepts only a 12-character instanceID; any other length throws before class_id or
        /// attribute_id is set. A null instanceID throws NullReferenceException, which the bare
        /// rethrow passes on with its stack intact.
        /// </summary>
        public Cosem_Attribute_Descriptor(ushort classID, string instanceID, sbyte attributeid)
        {
            try
            {
                if(instanceID.Length == 12)
                    this.instance_id = instanceID;
                else
                {
                    throw new Exception("instanceId length Problem");
                }
                
                this.class_id = classID;
                this.attribute_id = attributeid;
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Builds the descriptor from a capture definition's class id, logical name and attribute
        /// index. A failed length check, or any other failure, surfaces only as a plain Exception
        /// with this fixed message.
        /// </summary>
        public static Cosem_Attribute_Descriptor createCosem_Attribute_Descriptor(Contracts.Capture_Definition cap)
        {
            try
            {
                return new Cosem_Attribute_Descriptor(cap.class_id, cap.logical_name, cap.attributeOrMethod_index);
            }
            catch (Exception)
            {
                throw new Exception("Capture_Object_Definition Problem");
            }
        }
        public List<byte> toByteList()
        {
            List<byte> pdu = new List<byte>();

            // BitConverter returns host order, so on a little-endian host index 1 holds the high
            // byte and the id is written most significant first. For example, class_id 7 gives
            // {07, 00} and is written as 00 07.
            byte[] ClassId = BitConverter.GetBytes(this.class_id);
            pdu.Add(ClassId[1]);
            pdu.Add(ClassId[0]);

            List<byte> instanceId = Utility.FillBytesByHexString(this.instance_id);
            pdu.AddRange(instanceId);

            // The signed id is cast to byte, so -1 is written as 0xFF.
            pdu.Add((byte)this.attribute_id);


            return pdu;
        }

    }
    /// <summary>
    /// Pairs an attribute descriptor with an optional selective-access parameter. The constructor
    /// decides which of the three private setups runs, and toByteList writes the layout that setup
    /// selected.
    /// </summary>
    public class Cosem_Attribute_Descriptor_With_Selection
    {
        public Cosem_Attribute_Descriptor cosem_attribute_descriptor;
        public Access_Selection access_selection;
        public Access_Selector access_selector;
        public Range_descriptor range_descriptor;
        public Entry_Descriptor entry_descriptor;
        private void setup_Cosem_Attribute_Descriptor_With_Selection(Cosem_Attribute_Descriptor cosem_att_des)
        {
            access_selection = Access_Selection.NO_ACCESS_SELECTION;
            cosem_attribute_descriptor = cosem_att_des;
        }
        private void setup_Cosem_Attribute_Descriptor_With_Selection(Cosem_Attribute_Descriptor cosem_att_des, Range_descriptor range_descriptor)
        {
            access_selection = Access_Selection.SELECTIVE_ACCESS;
            access_selector = Access_Selector.RANGE_DESCRIPTOR;
            this.range_descriptor = range_descriptor;
            cosem_attribute_descriptor = cosem_att_des;
        }
        private void setup_Cosem_Attribute_Descriptor_With_Selection(Cosem_Attribute_Descriptor cosem_att_des, Entry_Descriptor entry_descriptor)
        {
            access_selection = Access_Selection.SELECTIVE_ACCESS;
            access_selector = Access_Selector.ENTRY_DESCRIPTOR;
            this.entry_descriptor = entry_descriptor;
            cosem_attribute_descriptor = cosem_att_des;
        }
        /// <summary>
        /// If both descriptors are null, there is no selective access. If both are given, the range
        /// descriptor wins and entry_descriptor is ignored, because its branch is reached only when
        /// range_descriptor is null.
        /// </summary>
        public Cosem_Attribute_Descriptor_With_Selection(Cosem_Attribute_Descriptor cosem_att_des, Range_descriptor range_descriptor, Entry_Descriptor entry_descriptor)
        {
            if(range_descriptor == null && entry_descriptor == null)
            {
                setup_Cosem_Attribute_Descriptor_With_Selection(cosem_att_des);
            }
            else if (range_descriptor !=null)
            {
                setup_Cosem_Attribute_Descriptor_With_Selection(cosem_att_des, range_descriptor);
            }
            else if (entry_descriptor != null)
            {
                setup_Cosem_Attribute_Descriptor_With_Selection(cosem_att_des, entry_descriptor);
            }

        }
        /// <summary>
        /// Output is the descriptor bytes followed by the access-selection byte. For selective
        /// access only, it then adds the selector byte and the chosen descriptor's DATA encoding.
        /// With no selection the selector and descriptor fields are never read, so they may stay
        /// unset.
        /// </summary>
        public List<byte> toByteList()
        {
            List<byte> tlv = new List<byte>();
            tlv.AddRange(cosem_attribute_descriptor.toByteList());
            tlv.Add((byte)this.access_selection);
            switch (this.access_selection)
            {
                case Access_Selection.NO_ACCESS_SELECTION:
                    break;
                case Access_Selection.SELECTIVE_ACCESS:
                    tlv.Add((byte)access_selector);
                    switch (this.access_selector)
                    {
                        case Access_Selector.RANGE_DESCRIPTOR:
                            tlv.AddRange(range_descriptor.toDATA());
                            break;
                        case Access_Selector.ENTRY_DESCRIPTOR:
                            tlv.AddRange(entry_descriptor.toDATA());
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }


            return tlv;
        }

    }
    /// <summary>
    /// Uses the same layout as Cosem_Attribute_Descriptor, with a method id in place of the
    /// attribute id. The constructor applies the same 12-character rule to instanceID and throws
    /// before the other fields are set.
    /// </summary>
    public class Cosem_Method_Descriptor
    {
        public ushort class_id; // 2 octets
        public string instance_id; // Always 6 octate
        public sbyte method_id; // I think always 1 byte!
        public const int COSEM_INSTANCEID_LENGTH = 6;// this Must be 6-byte Length

        public Cosem_Method_Descriptor(ushort classID, string instanceID, sbyte methodId)
        {
            if (instanceID.Length == 12)
                this.instance_id = instanceID;
            else
            {
                throw new Exception("instanceId length Problem");
            }
            this.class_id = classID;
            this.method_id = methodId;
        }
        public List<byte> toByteList()
        {
            List<byte> pdu = new List<byte>();

            // Taking index 1 first puts the high byte first on a little-endian host, matching the
            // attribute descriptor's encoding.
            byte[] ClassId = BitConverter.GetBytes(this.class_id);
            pdu.Add(ClassId[1]);
            pdu.Add(ClassId[0]);

            List<byte> instanceId = Utility.FillBytesByHexString(this.instance_id);
            pdu.AddRange(instanceId);

            pdu.Add((byte)this.method_id);

            return pdu;
        }
    }
    /// <summary>
    /// Holds decoded block-transfer header fields. The constants give the byte offset and size of
    /// the last-block flag (offset 11, 1 byte) and of the block number (offset 12, 4 bytes).
    /// </summary>
    public class DataBlock_G
    {
        public const uint index_Last_block = 11;
        public const uint sizeOF_Last_block = 1;
        public const uint index_Block_number = 12;
        public const uint sizeOF_Block_number = 4;

        public bool last_block;
        public uint block_number;
        public Enums.Result result;
        public DataBlock_G(byte last_block, uint blockNumber, Enums.Result result)
        {
            // Any nonzero byte counts as the last block, not only 0x01.
            if (last_block == 0x00)
                this.last_block = false;
            else
                this.last_block = true;

            this.block_number = blockNumber;
            this.result = result;
        }

    }
    /// <summary>
    /// A block header plus payload for sending data in pieces. toDATA writes the last-block byte, a
    /// four-byte block number, a length prefix from Axdr.MakeVariableLength and then the raw bytes.
    /// sizeOfPayLoad returns how much raw data fits in a given PDU size.
    /// </summary>
    public class DataBlock_SA
    {
        public const int SIZE_LAST_BLOCK = 1;
        public const int SIZE_BLOCK_NUMBER = 4;
        public static int SIZE_RAW_DATA_COUNT = 3;

        public bool last_block;
        public byte last_block_byte;
        public uint block_number;
        public List<byte> raw_data;

        public DataBlock_SA(byte last_block_byte, uint blockNumber, List<byte> raw_data)
        {
            // The original byte is kept alongside the bool so toDATA writes back exactly what was
            // given; for example, 0xFF stays 0xFF rather than becoming 0x01.
            this.last_block_byte = last_block_byte;
            if (last_block_byte == 0x00)
                this.last_block = false;
            else
                this.last_block = true;

            this.block_number = blockNumber;
            this.raw_data = raw_data;
        }
        public IEnumerable<byte> toDATA()
        {
            List<byte> pdu = new List<byte>();
            pdu.Add(this.last_block_byte);
            byte[] BlockNr = BitConverter.GetBytes(this.block_number); // little Endian must change to big Endian
            // Reversing the host-order bytes gives big-endian output on a little-endian host:
            // block 1 starts as {01,00,00,00} and is written as 00 00 00 01.
            pdu.AddRange(BlockNr.Reverse());
            // The prefix counts the raw_data bytes. raw_data must be non-null, because Count is
            // read here.
            pdu.AddRange(Axdr.MakeVariableLength((uint)this.raw_data.Count));
            pdu.AddRange(this.raw_data);
            return pdu;
        }
        /// <summary>
        /// Subtracts the 5 fixed header bytes (the flag plus the block number) and the size of a
        /// length field computed for maxSize itself. For example, if Utility.determineArrayLength
        /// returns 2 for a maxSize of 200, the result is 200 - (5 + 2) = 193.
        /// </summary>
        public static int sizeOfPayLoad(int maxSize)
        {
            int sizeOfThisPdu = 1 + 4;
            int sizeOfLengthpdu = Utility.determineArrayLength((uint)maxSize);
            return maxSize - (sizeOfThisPdu + sizeOfLengthpdu);
        }
    }
    /// <summary>
    /// Holds an entry range and a selected-value range. toDATA encodes the four values as a
    /// four-element structure.
    /// </summary>
    public class Entry_Descriptor
    {
        public uint from_entry { get; set; }
        public uint to_entry { get; set; }
        public ushort from_selected_value { get; set; }
        public ushort to_selected_value { get; set; }

        public const byte LENGTH_ENTRY_DESCRIPTOR = 4;
        public Entry_Descriptor(uint fromEnt, uint toEnt, ushort fromSelVal, ushort toSelVal)   
        {
            this.from_entry = fromEnt;
            this.to_entry = toEnt;
            this.from_selected_value = fromSelVal;
            this.to_selected_value = toSelVal;
        }
        /// <summary>
        /// A null contract returns null, which the With_Selection constructor reads as no entry
        /// selection. Any failure while copying becomes a plain Exception with this fixed message.
        /// </summary>
        public static Entry_Descriptor createEntry_descriptor(Contracts.Entry_Descriptor entry_Descriptor)
        {
            try
            {
                if (entry_Descriptor == null)
                    return null;
                return new Entry_Descriptor(entry_Descriptor.from_entry, entry_Descriptor.to_entry, entry_Descriptor.from_selected_value, entry_Descriptor.to_selected_value);
            }
            catch (Exception)
            {
                throw new Exception("Entry Descriptor Problem");
            }
        }
        /// <summary>
        /// Writes the structure tag and the count 4. It then writes from_entry and to_entry as
        /// double_long_unsigned with length 4, and the two selected-value bounds as long_unsigned
        /// with length 2, in that order.
        /// </summary>
        public List<byte> toDATA()
        {
            List<byte> tlv = new List<byte>();
            try
            {
                tlv.Add((byte)Data_Formats.Data.structure);
                tlv.Add((byte)4);
                
                tlv.AddRange(DataFormatsByteManipulations.SimpleDataTypesToDATA(Data_Formats.SimpleDataTypes.double_long_unsigned, this.from_entry, 4));
                tlv.AddRange(DataFormatsByteManipulations.SimpleDataTypesToDATA(Data_Formats.SimpleDataTypes.double_long_unsigned, this.to_entry, 4));
                tlv.AddRange(DataFormatsByteManipulations.SimpleDataTypesToDATA(Data_Formats.SimpleDataTypes.long_unsigned, this.from_selected_value, 2));
                tlv.AddRange(DataFormatsByteManipulations.SimpleDataTypesToDATA(Data_Formats.SimpleDataTypes.long_unsigned, this.to_selected_value, 2));
                return tlv;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
    public class HeadEndClasses
    {
        
        /// <summary>
        /// Pairs a data-format tag with its TLV value.
        /// </summary>
        public class DataTLV
        {
            public Data_Formats.Data data { get; set; }
            public TLV tlv { get; set; }
        }
    }
    /// <summary>
    /// Packs and unpacks the one-byte invoke id and priority field, counting bit 0 as least
    /// significant. Bits 0-3 carry the invoke id, bits 4 and 5 are the reserved flags, bit 6 is the
    /// service class and bit 7 is the priority.
    /// </summary>
    public class InvokeID_and_priority
    {
        public const uint index = 8;
        public const uint sizeOF = 1;
        /// <summary>
        /// Every assignment passes through Utility.GetLowerNibble, including the one in each
        /// constructor that takes an id. As a result only the low four bits are stored, apart from
        /// the flag bits that toByteList writes.
        /// </summary>
        public byte invoke_id { get { return _invoke_id; } set { _invoke_id = Utility.GetLowerNibble(value); } }
        byte _invoke_id = 0;
        public bool resv1;
        public bool resv2;
        public Service_class service_class = Service_class.CONFIRMED;
        public Priority priority = Priority.HIGH;
        public InvokeID_and_priority()
        {

        }
        /// <summary>
        /// Decodes a received byte. The whole byte goes to invoke_id, whose setter keeps the low
        /// nibble, and bits 4-7 are read separately. Bits 6 and 7 become enum values through
        /// Convert.ToInt32 of the bool, so a set bit maps to the member numbered 1.
        /// </summary>
        public InvokeID_and_priority(byte b)
        {
            this.invoke_id = b;
            this.resv1 = Utility.TestBit(b, 4);
            this.resv2 = Utility.TestBit(b, 5);
            this.service_class = (Service_class)Convert.ToInt32(Utility.TestBit(b, 6));
            this.priority = (Enums.Priority)Convert.ToInt32(Utility.TestBit(b, 7));
        }
        public InvokeID_and_priority(byte inv_ID, Service_class ConfStatus , Priority prio)
        {
            this.invoke_id = inv_ID;
            this.service_class = ConfStatus;
            this.priority = prio;
        }
        /// <summary>
        /// Leaves invoke_id at 0.
        /// </summary>
        public InvokeID_and_priority( Service_class ConfStatus, Priority prio)
        {
            
            this.service_class = ConfStatus;
            this.priority = prio;
        }
        /// <summary>
        /// Starts from invoke_id, then forces bit 6 from the service class and bit 7 from the
        /// priority. resv1 and resv2 are not written, so bits 4 and 5 come out clear. For example,
        /// invoke_id 3 with CONFIRMED and HIGH gives 0x03 | 0x40 | 0x80 = 0xC3.
        /// </summary>
        public List<byte> toByteList()
        {
            List<byte> pdu = new List<byte>();

            byte tmp = 0x00;
            tmp |= this.invoke_id;

            switch (this.service_class)
            {
                case Service_class.UNCONFIRMED:
                    tmp = Utility.ClearBit(tmp, 6);
                    break;
                case Service_class.CONFIRMED:
                    tmp = Utility.SetBit(tmp, 6);
                    break;
                default:
                    break;
            }

            switch (this.priority)
            {
                case Priority.NORMAL:
                    tmp = Utility.ClearBit(tmp, 7);
                    break;
                case Priority.HIGH:
                    tmp = Utility.SetBit(tmp, 7);
                    break;
                default:
                    break;
            }
            pdu.Add((byte)tmp);
            return pdu;
        }
        
    }
    /// <summary>
    /// Holds the 24-bit invoke id used inside Long_InvokeID_and_Priority. LONG_INVOKE_ID_LEN
    /// matches the three bytes toByteList writes.
    /// </summary>
    public class LongInvokeId
    {
        public const int LONG_INVOKE_ID_LEN = 3;
        public uint invokeId { get; set; }
        public LongInvokeId()
        {
            this.invokeId = 0;
        }
        /// <summary>
        /// Takes the first three host-order bytes and reverses them, which on a little-endian host
        /// gives the low 24 bits most significant first. For example, 0x012345 gives {45,23,01,00},
        /// is cut to {45,23,01} and is written as 01 23 45. Any bits above bit 23 are dropped.
        /// </summary>
        public List<byte> toByteList()
        {
            List<byte> tlv = new List<byte>();
            List<byte> temp = (BitConverter.GetBytes(this.invokeId)).ToList();
            temp = temp.GetRange(0, 3);
            tlv.AddRange(temp.ToArray().Reverse());
            return tlv;
        }
        
        
    }
    /// <summary>
    /// A four-byte header word with the invoke id in bits 0-23 and reserved flags in bits 24-27.
    /// Bits 28-31 hold self-descriptive, processing option, service class and priority, in that
    /// order.
    /// </summary>
    public class Long_InvokeID_and_Priority
    {
        public const uint index = 8;
        public const uint sizeOF = 4;

        public LongInvokeId invoke_id;
        public bool resv1;
        public bool resv2;
        public bool resv3;
        public bool resv4;

        public Service_class service_class = Service_class.CONFIRMED;
        public SelfDescriptive selfDescriptive;
        public ProcessingOption processingOption;
        public Priority priority = Priority.HIGH;
        public Long_InvokeID_and_Priority()
        {
            this.invoke_id = new LongInvokeId();
        }
        /// <summary>
        /// Decodes a received 32-bit value: the mask keeps the id in the low 24 bits, and each flag
        /// is tested at its own bit. The four enum flags come from Convert.ToInt32 of the bool, so
        /// a set bit maps to the member numbered 1.
        /// </summary>
        public Long_InvokeID_and_Priority(uint i)
        {
            invoke_id = new LongInvokeId();
            this.invoke_id.invokeId = (i) & 0x00FFFFFF;
            this.resv1 = Utility.TestBit(i, 24);
            this.resv2 = Utility.TestBit(i, 25);
            this.resv3 = Utility.TestBit(i, 26);
            this.resv4 = Utility.TestBit(i, 27);
            this.selfDescriptive = (SelfDescriptive)Convert.ToInt32(Utility.TestBit(i, 28));
            this.processingOption = (ProcessingOption)Convert.ToInt32(Utility.TestBit(i, 29));
            this.service_class = (Service_class)Convert.ToInt32(Utility.TestBit(i, 30));
            this.priority = (Enums.Priority)Convert.ToInt32(Utility.TestBit(i, 31));
        }
        /// <summary>
        /// Rejects ids above 0xFFFFFF, the largest value three bytes can hold, with a plain
        /// Exception. Flag values are stored as given.
        /// </summary>
        public Long_InvokeID_and_Priority(uint inv_ID, SelfDescriptive sd, ProcessingOption po,Service_class ConfStatus, Priority prio)
        {
            this.invoke_id = new LongInvokeId();
            if(inv_ID > 0x00FFFFFF)
            {
                throw new Exception("Invoke Id is Too large");
            }
            this.invoke_id.invokeId = inv_ID;
            this.selfDescriptive = sd;
            this.processingOption = po;
            this.service_class = ConfStatus;
            this.priority = prio;
        }
        /// <summary>
        /// Appends one flag byte, then 3 id bytes.
        /// </summary>
        public List<byte> toByteList()
        {
            List<byte> pdu = new List<byte>();

            // The flag byte carries bits 28-31 of the decoded form in its own bits 4-7. Its low
            // nibble stays zero and the four reserved flags are not written. For example,
            // NotSelfDescriptive, ContinueOnError, CONFIRMED and HIGH give 0xC0, so id 5 is sent
            // as C0 00 00 05.
            byte tmp = 0x00;
            switch (this.selfDescriptive)
            {
                case SelfDescriptive.NotSelfDescriptive:
                    tmp = Utility.ClearBit(tmp, 4);
                    break;
                case SelfDescriptive.SelfDescriptive:
                    tmp = Utility.SetBit(tmp, 4);
                    break;
                default:
                    break;
            }

            switch (this.processingOption)
            {
                case ProcessingOption.ContinueOnError:
                    tmp = Utility.ClearBit(tmp, 5);
                    break;
                case ProcessingOption.BreakOnError:
                    tmp = Utility.SetBit(tmp, 5);
                    break;
                default:
                    break;
            }

            switch (this.service_class)
            {
                case Service_class.UNCONFIRMED:
                    tmp = Utility.ClearBit(tmp, 6);
                    break;
                case Service_class.CONFIRMED:
                    tmp = Utility.SetBit(tmp, 6);
                    break;
                default:
                    break;
            }

            switch (this.priority)
            {
                case Enums.Priority.NORMAL:
                    tmp = Utility.ClearBit(tmp, 7);
                    break;
                case Enums.Priority.HIGH:
                    tmp = Utility.SetBit(tmp, 7);
                    break;
                default:
                    break;
            }
            pdu.Add((byte)tmp);
            pdu.AddRange(this.invoke_id.toByteList());
            return pdu;
        }

    }
    /// <summary>
    /// Uses the same one-byte layout and defaults as InvokeID_and_priority, but invoke_id is a
    /// plain field. The constructors that take a byte keep only its low nibble, while a direct
    /// assignment is stored as is.
    /// </summary>
    public class Fake_Long_InvokeID_and_Priority
    {
        public const uint index = 8;
        public const uint sizeOF = 2;
        public byte invoke_id = 0;
        public bool resv1;
        public bool resv2;
        public Service_class service_class = Service_class.CONFIRMED;
        public Priority priority = Priority.HIGH;
        public Fake_Long_InvokeID_and_Priority()
        {

        }
        public Fake_Long_InvokeID_and_Priority(byte b)
        {
            this.invoke_id = Utility.GetLowerNibble(b);
            this.resv1 = Utility.TestBit(b, 4);
            this.resv2 = Utility.TestBit(b, 5);
            this.service_class = (Service_class)Convert.ToInt32(Utility.TestBit(b, 6));
            this.priority = (Enums.Priority)Convert.ToInt32(Utility.TestBit(b, 7));
        }
        public Fake_Long_InvokeID_and_Priority(byte inv_ID, Service_class ConfStatus, Priority prio)
        {
            this.invoke_id = Utility.GetLowerNibble(inv_ID);
            this.service_class = ConfStatus;
            this.priority = prio;
        }
        /// <summary>
        /// ORs invoke_id in whole, then forces bits 6 and 7 from the service class and priority. If
        /// invoke_id was assigned directly with bit 4 or 5 set, those bits pass through to the
        /// output.
        /// </summary>
        public List<byte> toByteList()
        {
            List<byte> pdu = new List<byte>();

            byte tmp = 0x00;
            tmp |= this.invoke_id;

            switch (this.service_class)
            {
                case Service_class.UNCONFIRMED:
                    tmp = Utility.ClearBit(tmp, 6);
                    break;
                case Service_class.CONFIRMED:
                    tmp = Utility.SetBit(tmp, 6);
                    break;
                default:
                    break;
            }

            switch (this.priority)
            {
                case Priority.NORMAL:
                    tmp = Utility.ClearBit(tmp, 7);
                    break;
                case Priority.HIGH:
                    tmp = Utility.SetBit(tmp, 7);
                    break;
                default:
                    break;
            }
            pdu.Add((byte)tmp);
            return pdu;
        }

    }
    /// <summary>
    /// Wraps a notification's data value. The constructor creates an empty TLV, so dataValue is not
    /// null after construction.
    /// </summary>
    public class NotificationBody
    {
        public TLV dataValue { get; set; }
        public NotificationBody()
        {
            dataValue = new TLV();
        }
    }
    public class ObjectName
    {
        public Int16 NamedObject { get; set; }

        /// <summary>
        /// Reads only the first two bytes, as a signed big-endian 16-bit value, and ignores the
        /// rest; for example, {FF, FE} becomes -2.
        /// </summary>
        public static ObjectName FillByBytes(List<byte> bytes)
        {
            ObjectName obj = new ObjectName();
            List<byte> ln = bytes.GetRange(0, 2);
            // BitConverter reads in host order, so the big-endian bytes are reversed on
            // little-endian hosts. Fewer than 2 bytes throws.
            if (BitConverter.IsLittleEndian)
                ln.Reverse();
            obj.NamedObject = BitConverter.ToInt16(ln.ToArray(), 0);
            return obj;
        }
    }
    /// <summary>
    /// Holds a restricting capture object, typed from and to values, and a list of selected capture
    /// objects. toDATA encodes these four parts as one structure.
    /// </summary>
    public class Range_descriptor
    {
        private const byte Length_Range_descriptor = 4;
        #region GET_SET
        public Capture_Object_Definition restrictingObject { get; set; } 
        public Data_Formats.SimpleDataTypes from { get; set; }
        public string from_Value { get; set; }
        public Data_Formats.SimpleDataTypes to { get; set; }
        public string to_Value { get; set; }
        public List<Capture_Object_Definition> selectedValues { get; set; }
        public Range_descriptor()
        {
            restrictingObject = new Capture_Object_Definition();
            selectedValues = new List<Capture_Object_Definition>();
        }
        #endregion
        /// <summary>
        /// A null contract returns null, which the With_Selection constructor reads as no range
        /// selection. The restricting object and each selected value are copied through
        /// createCapture_Object_Definition, and the bound types are cast straight to
        /// SimpleDataTypes. A null selectedValues list in the contract, or any other failure, ends
        /// as a plain Exception with this fixed message.
        /// </summary>
        public static Range_descriptor createRange_descriptor(Contracts.Range_descriptor range)
        {
            try
            {
                
                if (range == null)
                    return null;
                Range_descriptor range_descriptor = new Range_descriptor();
                range_descriptor.from = (Data_Formats.SimpleDataTypes)range.from;
                range_descriptor.from_Value = range.from_Value;
                range_descriptor.restrictingObject = Capture_Object_Definition.createCapture_Object_Definition(range.restrictingObject);
                foreach (var item in range.selectedValues)
                {
                    range_descriptor.selectedValues.Add(Capture_Object_Definition.createCapture_Object_Definition(item));
                }
                range_descriptor.to = (Data_Formats.SimpleDataTypes)range.to;
                range_descriptor.to_Value = range.to_Value;
                return range_descriptor;
            }
            catch (Exception)
            {
                throw new Exception("Range_descriptor Problem");
            }
        }
        /// <summary>
        /// Encodes a four-element structure. It writes the restricting object's own structure, then
        /// the from and to values with their string lengths cast to byte. Last come an array tag, a
        /// one-byte count taken from the list's Count, and each selected value's structure.
        /// </summary>
        public List<byte> toDATA()
        {
            List<byte> tlv = new List<byte>();
            try
            {
                tlv.Add((byte)Data_Formats.Data.structure);
                tlv.Add((byte)4);
                tlv.AddRange(this.restrictingObject.toDATA());
                tlv.AddRange(DataFormatsByteManipulations.SimpleDataTypesToDATA(this.from, this.from_Value, (byte)this.from_Value.Length));
                tlv.AddRange(DataFormatsByteManipulations.SimpleDataTypesToDATA(this.to, this.to_Value, (byte)this.to_Value.Length));
                tlv.Add((byte)Data_Formats.Data.array);
                if (this.selectedValues == null)
                {
                    // A null list is written as an empty array with count 0.
                    tlv.Add(0x00);
                }
                else
                {
                    tlv.Add((byte)this.selectedValues.Count);
                    foreach (var item in this.selectedValues)
                    {
                        tlv.AddRange(item.toDATA());
                    }
                }
                
            }
            catch (Exception e)
            {
                throw e;
            }
            return tlv;
        }
    }
    /// <summary>
    /// Decodes a service error. The first byte chooses which of the eleven nullable properties is
    /// set, and the second byte is cast into that property's enum, so at most one property is
    /// non-null after FillByBytes.
    /// </summary>
    public class ServiceError
    {
        #region Enums
        public enum ApplicationReference
        {
            other ,
            time_elapsed,
            application_unreachable,
            application_reference_invalid,
            application_context_unsupported,
            provider_communication_error,
            deciphering_error
        }
        public enum Hardware_resource
        {
            other,
            memory_unavailable,
            processor_resource_unavailable,
            mass_storage_unavailable,
            other_resource_unavailable
        }
        public enum Vde_state_error
        {
            other,
            no_dlms_context,
            loading_data_set,
            status_nochange,
            status_inoperable
        }
        public enum Service
        {
            other,
            pdu_size,
            service_unsupported
        }
        public enum Definition
        {
            other,
            object_undefined,
            object_class_inconsistent,
            object_attribute_inconsistent
        }
        public enum Access
        {
            other,
            scope_of_access_violated,
            object_access_violated,
            hardware_fault,
            object_unavailable
        }
        public enum Initiate
        {
            other,
            dlms_version_too_low,
            incompatible_conformance,
            pdu_size_too_short,
            refused_by_the_VDE_Handler
        }
        public enum Load_data_set
        {
            other,
            primitive_out_of_sequence,
            not_loadable,
            dataset_size_too_large,
            not_awaited_segment,
            interpretation_failure,
            storage_failure,
            data_set_not_ready
        }
        public enum Change_scope
        {
            NotSpecific
        }
        public enum Task
        {
            other,
            no_remote_control,
            ti_stopped,
            ti_running,
            ti_unusable
        }
        public enum Other
        {
            NotSpecific
        }
        #endregion
        
        public ApplicationReference? applicationReference { get; set; }
        public Hardware_resource? hardware_resource { get; set; }
        public Vde_state_error? vde_state_error { get; set; }
        public Service? service { get; set; }
        public Definition? definition { get; set; }
        public Access? access { get; set; }
        public Initiate? initiate { get; set; }
        public Load_data_set? load_data_set { get; set; }
        public Change_scope? change_scope { get; set; }
        public Task? task { get; set; }
        public Other? other { get; set; }
        public ServiceError()
        {
            this.applicationReference = null;
            this.hardware_resource = null;
            this.vde_state_error = null;
            this.service = null;
            this.definition = null;
            this.access = null;
            this.initiate = null;
            this.load_data_set = null;
            this.change_scope = null;
            this.task = null;
            this.other = null;
        }
        /// <summary>
        /// Tags 0-10 need at least two bytes. A tag above 10 leaves every property null and reads
        /// no second byte. The cast does not check the enum's range, so a value past the last
        /// member is stored as its number. For example, {5, 2} sets access to
        /// object_access_violated.
        /// </summary>
        public static ServiceError FillByBytes(List<byte> bytes)
        {
            ServiceError obj = new ServiceError();

            switch (bytes[0])
            {
                case 0:
                    obj.applicationReference = (ApplicationReference)bytes[1];
                    break;
                case 1:
                    obj.hardware_resource = (Hardware_resource)bytes[1];
                    break;
                case 2:
                    obj.vde_state_error = (Vde_state_error)bytes[1];
                    break;
                case 3:
                    obj.service = (Service)bytes[1];
                    break;
                case 4:
                    obj.definition = (Definition)bytes[1];
                    break;
                case 5:
                    obj.access = (Access)bytes[1];
                    break;
                case 6:
                    obj.initiate = (Initiate)bytes[1];
                    break;
                case 7:
                    obj.load_data_set = (Load_data_set)bytes[1];
                    break;
                case 8:
                    obj.change_scope = (Change_scope)bytes[1];
                    break;
                case 9:
                    obj.task = (Task)bytes[1];
                    break;
                case 10:
                    obj.other = (Other)bytes[1];
                    break;
                default:
                    break;
            }

            return obj;
        }

    }
}
