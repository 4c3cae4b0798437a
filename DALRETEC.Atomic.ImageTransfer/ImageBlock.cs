/*
 * Represents one numbered slice of image bytes and sends it to a meter as a single Action on the
 * image block transfer object. transfer wraps the block in a two-field structure TLV, runs it
 * through BasicServices.SingleGetSetAction, and judges success with ResultChecker. Any exception
 * is caught and returned as a failed ProgressiveResult with a reading quality tagged with TAG.
 * Because nothing is thrown, a caller looping over blocks always moves on to the next block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Services;

namespace DALRETEC.Atomic.ImageTransfer
{
    public class ImageBlock
    {
        /// <summary>
        /// Used as the error tag on the reading quality added when a transfer throws.
        /// </summary>
        public const string TAG = "transferring Image Blocks";
        public int ImageBlockNumber { get; set; }
        public List<byte> bytes { get; set; }

        public static async Task<ProgressiveResult> transfer(Meter meter, ImageBlock imageBlock)
        {
            var progResult = new ProgressiveResult();

            try
            {
                var CD_image_block_transfer = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_IMAGE_BLOCK_TRANSFER.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_IMAGE_BLOCK_TRANSFER.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_IMAGE_BLOCK_TRANSFER.instance_id
                };

                var tlvStructObjects = new TLV[2];
                // The bytes go into the TLV as a hex string, and the length given to it on the
                // next line is that string's length, not the byte count.
                string sImageBlockBytes = imageBlock.bytes.ToArray().ConvertToHexStringWithout();
                var tlvImageBlockValue = new TLV(Data_Formats.Data.octet_string, (uint)sImageBlockBytes.Length, sImageBlockBytes,TLV.ReadingType_HE_MDM.Hex);
                // The block number is sent as a 4-byte double_long_unsigned, taken from the int
                // ImageBlockNumber.
                var tlvImageBlockNumber = new TLV(Data_Formats.Data.double_long_unsigned, 4, imageBlock.ImageBlockNumber);

                // The number goes first and the bytes second, and this order sets the field order
                // of the structure sent to the meter.
                tlvStructObjects[0] = tlvImageBlockNumber;
                tlvStructObjects[1] = tlvImageBlockValue;

                var tlvImageBlock = new TLV(Data_Formats.Data.structure, 2, tlvStructObjects);

                Core.Services.BasicServices.GetSetAction Get_Action_image_block_transfer = Core.Services.BasicServices.GetSetAction.Action;

                Reading ImageBlockTransferReading = new Reading
                {
                    capture_Definition = CD_image_block_transfer,
                    ValueTLV = tlvImageBlock
                };

                var reading = await BasicServices.SingleGetSetAction(meter, ImageBlockTransferReading, Get_Action_image_block_transfer);

                progResult.readingQualities = reading.LatestReadingQualities;
                progResult.success = Common.ResultChecker.SingleCheckSuccess(reading);
            }
            catch (Exception ex)
            {
                progResult.readingQualities.Add(new ReadingQuality(new Error(TAG), ex.Message, SystemIdentifierCode.HE_MDM));
                progResult.success = false;
            }
            return progResult;

        }
    }
}
