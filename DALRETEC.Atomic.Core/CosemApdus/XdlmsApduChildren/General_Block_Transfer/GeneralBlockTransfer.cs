/*
 * Builds, parses and encodes general block transfer frames in this field order: a tag byte, one
 * block-control byte, a two-byte block number, a two-byte acknowledged block number, then the
 * block data. fillByBytes reads the fields in that order through a ByteBuffer and reads a variable
 * length before the data. toByteList writes the same fields but pushes blockData without adding a
 * length. maxSizeOfPayload subtracts the fixed header from a receive size to bound how much block
 * data fits.
 */
using static Contracts.Enums;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using ParsersAndDecoders;
using System;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren.General_Block_Transfer
{
    /// <summary>
    /// General block transfer wrapper carrying a segment of a larger APDU.
    /// </summary>
    public class GeneralBlockTransfer : XDLMS_APDU
    {
        /// <summary>
        /// These header widths are used by maxSizeOfPayload; together with the tag byte they total
        /// 6, so a receive size of 128 leaves 122 bytes of block data.
        /// </summary>
        private const int SIZE_OF_BLOCKCONTROL = 1;
        private const int SIZE_OF_BLOCKNUMBER = 2;
        private const int SIZE_OF_BLOCKNUMBERACK = 2;

        public BlockControl blockControl { get; set; }
        public ushort blockNumber { get; set; }
        public ushort blockNumberAck { get; set; }
        public List<byte> blockData { get; set; }
        public GeneralBlockTransfer(BlockControl.LastBlock LB,
            BlockControl.Streaming STR, byte W, UInt16 BN,UInt16 BNA, List<byte> blockData)
        {
            // The three control fields are combined into one byte by BlockControl.toByte when the
            // frame is encoded.
            this.blockControl = new BlockControl()
            {
                lastBlock = LB,
                streaming = STR,
                windowAdvertise = W
            };
            this.blockNumber = BN;
            this.blockNumberAck = BNA;
            this.blockData = blockData;
        }

        public GeneralBlockTransfer()
        {
        }

        public override APDU_TAG apduTAG => APDU_TAG.general_block_transfer;

        public override TAG tag => TAG.general_block_transfer;

        public static GeneralBlockTransfer fillByBytes(byte[] bytes)
        {
            // The parameterless constructor leaves blockControl and blockData null, so each one is
            // filled from the buffer before the frame is returned.
            GeneralBlockTransfer gbt = new GeneralBlockTransfer();
            ByteBuffer bb = new ByteBuffer(bytes);
            bb.popUInt8(); // pop apdu tag
            gbt.blockControl = BlockControl.fillByByte(bb.popUInt8());
            gbt.blockNumber = bb.popUInt16();
            gbt.blockNumberAck = bb.popUInt16();
            // Block data is length-prefixed on read; toByteList pushes blockData as given, so any
            // prefix must already be in it.
            uint blockDataLength = Axdr.ExtractVariableLength(bb);
            gbt.blockData = bb.popBytes((int)blockDataLength);
            return gbt;
        }
        public override List<byte> toByteList()
        {
            ByteBuffer dataBuffer = new ByteBuffer();
            // Each push appends at the end, so the fields come out in the same order that
            // fillByBytes reads them.
            dataBuffer.pushUInt8((byte)apduTAG, ByteBuffer.BeginEnd.end);
            dataBuffer.pushUInt8(blockControl.toByte(), ByteBuffer.BeginEnd.end);
            dataBuffer.pushUInt16(this.blockNumber, ByteBuffer.BeginEnd.end);
            dataBuffer.pushUInt16(this.blockNumberAck, ByteBuffer.BeginEnd.end);
            dataBuffer.pushBytes(blockData, ByteBuffer.BeginEnd.end);
            return dataBuffer.bytes;
        }
        /// <summary>
        /// size of block data only, max receiving size will determine how big is the block data
        /// </summary>
        /// <param name="maxReceivingSize"></param>
        /// <returns></returns>
        public static int maxSizeOfPayload(int maxReceivingSize) { return
                maxReceivingSize - 
                SIZE_OF_BLOCKCONTROL 
                - SIZE_OF_BLOCKNUMBER 
                - SIZE_OF_BLOCKNUMBERACK
                - 1; } // apdu tag
    }

}
