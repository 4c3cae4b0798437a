/*
 * Maps three bytes of conformance bits to and from named boolean flags, and supplies the set of
 * flags proposed in association requests. The fields are declared in wire order: each group of
 * eight fills one byte, with the first field in bit 7 and the last in bit 0. FillByBytes and
 * ToByteList therefore use the same byte and bit position for each flag. ProposedConformance is
 * the instance that the AARQ base constructor passes to every InitiateRequest it builds.
 */
using System.Collections.Generic;
using Contracts;
using DALRETEC.Atomic.Common;

namespace DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren
{
    public class Conformance
    {
        //Bytes in sequence
        public bool reserved_zero = false;
        public bool general_protection = false;
        public bool general_block_transfer = false;
        public bool read = false;
        public bool write = false;
        public bool unconfirmed_write = false;
        public bool reserved_six = false;
        public bool reserved_seven = false;

        /// <summary>
        /// Second byte, from bit 7 down to bit 0.
        /// </summary>
        public bool attribute0_supported_with_set = false;
        public bool priority_mgmt_supported = false;
        public bool attribute0_supported_with_get = false;
        public bool block_transfer_with_get_or_read = false;
        public bool block_transfer_with_set_or_write = false;
        public bool block_transfer_with_action = false;
        public bool multiple_references = false;
        public bool information_report = false;

        /// <summary>
        /// Third byte, from bit 7 down to bit 0.
        /// </summary>
        public bool data_notification = false;
        public bool access = false;
        public bool parameterized_access = false;
        public bool get = false;
        public bool set = false;
        public bool selective_access = false;
        public bool event_notification = false;
        public bool action = false;

        /// <summary>
        /// Reads only input[0] to input[2]. Fewer than three bytes makes the list indexer throw
        /// ArgumentOutOfRangeException, a null list throws on the first index, and any further
        /// bytes are ignored. Flags start false and are only set here, so a clear bit leaves its
        /// flag false.
        /// </summary>
        public static Conformance FillByBytes(List<byte> input)
        {
            var conformance = new Conformance();

            var b = input[0];
            if (Utility.TestBit(b, 7))
            {
                conformance.reserved_zero = true;
            }

            if (Utility.TestBit(b, 6))
            {
                conformance.general_protection = true;
            }

            if (Utility.TestBit(b, 5))
            {
                conformance.general_block_transfer = true;
            }

            if (Utility.TestBit(b, 4))
            {
                conformance.read = true;
            }

            if (Utility.TestBit(b, 3))
            {
                conformance.write = true;
            }

            if (Utility.TestBit(b, 2))
            {
                conformance.unconfirmed_write = true;
            }

            if (Utility.TestBit(b, 1))
            {
                conformance.reserved_six = true;
            }

            if (Utility.TestBit(b, 0))
            {
                conformance.reserved_seven = true;
            }

            // Second byte, in the same bit order as the first.
            b = input[1];
            if (Utility.TestBit(b, 7))
            {
                conformance.attribute0_supported_with_set = true;
            }

            if (Utility.TestBit(b, 6))
            {
                conformance.priority_mgmt_supported = true;
            }

            if (Utility.TestBit(b, 5))
            {
                conformance.attribute0_supported_with_get = true;
            }

            if (Utility.TestBit(b, 4))
            {
                conformance.block_transfer_with_get_or_read = true;
            }

            if (Utility.TestBit(b, 3))
            {
                conformance.block_transfer_with_set_or_write = true;
            }

            if (Utility.TestBit(b, 2))
            {
                conformance.block_transfer_with_action = true;
            }

            if (Utility.TestBit(b, 1))
            {
                conformance.multiple_references = true;
            }

            if (Utility.TestBit(b, 0))
            {
                conformance.information_report = true;
            }

            // Third and last byte read.
            b = input[2];
            if (Utility.TestBit(b, 7))
            {
                conformance.data_notification = true;
            }

            if (Utility.TestBit(b, 6))
            {
                conformance.access = true;
            }

            if (Utility.TestBit(b, 5))
            {
                conformance.parameterized_access = true;
            }

            if (Utility.TestBit(b, 4))
            {
                conformance.get = true;
            }

            if (Utility.TestBit(b, 3))
            {
                conformance.set = true;
            }

            if (Utility.TestBit(b, 2))
            {
                conformance.selective_access = true;
            }

            if (Utility.TestBit(b, 1))
            {
                conformance.event_notification = true;
            }

            if (Utility.TestBit(b, 0))
            {
                conformance.action = true;
            }

            return conformance;
        }

        /// <summary>
        /// Builds each byte from zero and sets one bit for each true flag, so the result always has
        /// exactly three bytes, and every unset flag stays a zero bit.
        /// </summary>
        public List<byte> ToByteList()
        {
            List<byte> result = new List<byte>();
            byte i = 0;

            // The bit positions here match those tested in FillByBytes, so flags read there encode
            // back to the same positions.
            if (reserved_zero) i = Utility.SetBit(i, 7);
            if (general_protection) i = Utility.SetBit(i, 6);
            if (general_block_transfer) i = Utility.SetBit(i, 5);
            if (read) i = Utility.SetBit(i, 4);
            if (write) i = Utility.SetBit(i, 3);
            if (unconfirmed_write) i = Utility.SetBit(i, 2);
            if (reserved_six) i = Utility.SetBit(i, 1);
            if (reserved_seven) i = Utility.SetBit(i, 0);
            result.Add(i);


            // k and l follow the same pattern for the second and third bytes.
            byte k = 0;

            if (attribute0_supported_with_set) k = Utility.SetBit(k, 7);
            if (priority_mgmt_supported) k = Utility.SetBit(k, 6);
            if (attribute0_supported_with_get) k = Utility.SetBit(k, 5);
            if (block_transfer_with_get_or_read) k = Utility.SetBit(k, 4);
            if (block_transfer_with_set_or_write) k = Utility.SetBit(k, 3);
            if (block_transfer_with_action) k = Utility.SetBit(k, 2);
            if (multiple_references) k = Utility.SetBit(k, 1);
            if (information_report) k = Utility.SetBit(k, 0);
            result.Add(k);

            byte l = 0;

            if (data_notification) l = Utility.SetBit(l, 7);
            if (access) l = Utility.SetBit(l, 6);
            if (parameterized_access) l = Utility.SetBit(l, 5);
            if (get) l = Utility.SetBit(l, 4);
            if (set) l = Utility.SetBit(l, 3);
            if (selective_access) l = Utility.SetBit(l, 2);
            if (event_notification) l = Utility.SetBit(l, 1);
            if (action) l = Utility.SetBit(l, 0);
            result.Add(l);


            return result;
        }

        /// <summary>
        /// Public, static and not readonly: changing a flag here applies to every InitiateRequest
        /// that the AARQ base constructor builds afterward. The only true flags are the two
        /// block-transfer flags for get or read and for set or write (second byte, bits 4 and 3)
        /// and get, set, selective access and action (third byte, bits 4, 3, 2 and 0). No flag of
        /// the first byte is set, so it encodes as zero.
        /// </summary>
        public static Conformance ProposedConformance = new Conformance
        {
            reserved_zero = false,
            general_protection = false,
            general_block_transfer = false,
            read = false,
            write = false,
            unconfirmed_write = false,
            reserved_six = false,
            reserved_seven = false,
            attribute0_supported_with_set = false,
            priority_mgmt_supported = false,
            attribute0_supported_with_get = false,
            block_transfer_with_get_or_read = true,
            block_transfer_with_set_or_write = true,
            block_transfer_with_action = false,
            multiple_references = false,
            information_report = false,
            data_notification = false,
            access = false,
            parameterized_access = false,
            get = true,
            set = true,
            selective_access = true,
            event_notification = false,
            action = true
        };
    }
}
