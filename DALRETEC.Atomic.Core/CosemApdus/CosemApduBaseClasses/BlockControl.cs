/*
 * Packs and unpacks a block-control byte: the low six bits hold the window advertise value, and
 * the bits Contracts.Utility tests and sets at indexes 6 and 7 flag streaming and last block.
 */
namespace DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses
{
    public class BlockControl
    {
        public enum LastBlock
        {
            NotLastBlock = 0,
            LastBlock = 1
        }
        public enum Streaming
        {
            NoStreamingActive = 0,
            StreamingActive = 1
        }
        public byte windowAdvertise { get; set; }
        public Streaming streaming { get; set; }
        public LastBlock lastBlock { get; set; }
        public static BlockControl fillByByte(byte b) {
            BlockControl bc = new BlockControl();
            // The mask keeps the low six bits, so 0xC5 gives windowAdvertise 5.
            bc.windowAdvertise = (byte)(b & (byte)0b00111111);
            bc.streaming = (Contracts.Utility.TestBit(b, 6) == true) ? Streaming.StreamingActive : Streaming.NoStreamingActive;
            bc.lastBlock = (Contracts.Utility.TestBit(b, 7) == true) ? LastBlock.LastBlock : LastBlock.NotLastBlock;
            return bc;
        }

        public byte toByte()
        {
            byte retByte = 0;
            // windowAdvertise is ORed in unmasked, so it must stay within 0..63 to leave the two
            // flag bits free.
            retByte |= windowAdvertise;
            if (streaming == Streaming.StreamingActive) retByte = Contracts.Utility.SetBit(retByte, 6);
            if (lastBlock == LastBlock.LastBlock) retByte = Contracts.Utility.SetBit(retByte, 7);
            return retByte;
        }


    }
}
