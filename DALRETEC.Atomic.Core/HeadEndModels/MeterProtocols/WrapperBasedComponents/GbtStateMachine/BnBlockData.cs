using static DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.BlockControl;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren.General_Block_Transfer;
using ParsersAndDecoders;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedComponents.GbtStateMachine
{
    /// <summary>
    /// One numbered block of a general block transfer. blockData holds the raw block bytes
    /// without their length; null stands for an empty block that only carries an ack.
    /// </summary>
    public class BnBlockData
    {
        public ushort Bn { get; set; }
        public List<byte> blockData { get; set; }

        public static BnBlockData fillByGeneralBlockTransfer(GeneralBlockTransfer generalBlockTransfer)
        {
            return new BnBlockData() { Bn = generalBlockTransfer.blockNumber, blockData = generalBlockTransfer.blockData };
        }
        /// <summary>
        /// GeneralBlockTransfer writes its block data as given, so the A-XDR length of the block
        /// goes in front of the bytes here.
        /// </summary>
        public GeneralBlockTransfer toGeneralBlockTransfer(LastBlock lastBlock, Streaming streaming, byte windowSize, ushort blockNumberAck)
        {
            List<byte> data = blockData ?? new List<byte>();
            List<byte> lengthAndData = Axdr.MakeVariableLength((uint)data.Count);
            lengthAndData.AddRange(data);
            return new GeneralBlockTransfer(lastBlock, streaming, windowSize, Bn, blockNumberAck, lengthAndData);
        }
    }
}
