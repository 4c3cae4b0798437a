/*
 * Final state: it joins the received blocks in ascending block-number order, parses the bytes as
 * one APDU that getResult exposes, and returns null from specfyNext so the machine stops.
 */
using Contracts;
using DALRETEC.Atomic.Core.Command;
using DALRETEC.Atomic.Core.CosemApdus;
using static DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.BlockControl;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren.General_Block_Transfer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedComponents.GbtStateMachine.StatesChildren
{
    public class EndState : GbtBaseState
    {
        /// <summary>
        /// Set by whoever creates this state; getError reports it.
        /// </summary>
        public ReadingQuality errorReadingQuality { get; set; }
        public XDLMS_APDU receivedResult { get; set; }

        protected override GbtBaseState specfyNext()
        {
            return null;
        }
        protected override async Task process()
        {
            List<byte> allBytes = new List<byte>();
            var res = receivingBnBlocks.OrderBy(keyVal => keyVal.Key);
            foreach (var item in res)
            {
                allBytes.AddRange(item.Value.blockData);
            }
            CommandReader cmdReader = new CommandReader(new MemoryStream(allBytes.ToArray()));
            // The parsed APDU must be an XDLMS_APDU, or the cast throws InvalidCastException.
            receivedResult = (XDLMS_APDU)await cmdReader.read_APDU(meterParent);
        }
        public override XDLMS_APDU getResult()
        {
            return receivedResult;
        }
        internal override ReadingQuality getError()
        {
            return errorReadingQuality;
        }
        public override string TAG => "EndState";
    }
}
