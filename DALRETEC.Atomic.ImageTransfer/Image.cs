/*
 * Holds a firmware image's bytes and identifier, records its length and a checksum from CrcManager
 * when constructed, and on request splits the bytes into numbered blocks of a given size.
 * makeImageBlocks replaces the public blocks list on every call, so whichever code reads blocks
 * afterwards sees the split from the most recent call.
 */
using System.Collections.Generic;
using DALRETEC.Atomic.ImageTransfer.CRC;

namespace DALRETEC.Atomic.ImageTransfer
{
    public class Image
    {
        /// <summary>
        /// The constructor keeps this list itself rather than a copy, so imageSize and the checksum
        /// describe the bytes as they were at construction.
        /// </summary>
        public List<byte> imageBytes { get; set; }
        public string imageIdentifier { get; set; }
        public uint imageSize { get; set; }
        private uint CRC { get; set; }

        public Image(List<byte> imageBytes, string imageIdentifier)
        {
            this.imageBytes = imageBytes;
            this.imageIdentifier = imageIdentifier;
            imageSize = (uint) imageBytes.Count;
            CRC = CrcManager.make(imageBytes);
        }

        public List<ImageBlock> blocks { get; set; }
        /// <summary>
        /// blockSize must be nonzero, since uint division by zero throws. Example: imageSize 1000
        /// and blockSize 460 give numofBlocks 3 because 1000 % 460 = 80. The loop adds blocks 0 and
        /// 1 of 460 bytes each, and the tail step adds block 2, which holds the last 80 bytes from
        /// offset 920.
        /// </summary>
        public List<ImageBlock> makeImageBlocks(uint blockSize)
        {
            blocks = new List<ImageBlock>();
            uint numofBlocks = (imageSize % blockSize == 0) ? (imageSize / blockSize) : (imageSize / blockSize + 1);
            
            int i;
            for (i = 0; i < imageSize / blockSize; i++)
            {
                blocks.Add(new ImageBlock()
                {
                    bytes = imageBytes.GetRange(i * (int)blockSize, (int)blockSize),
                    ImageBlockNumber = i
                });
            }

            // The loop covers only whole blocks, so a smaller count means the size leaves a
            // remainder and one shorter last block is still needed. If the size divides evenly, no
            // extra block is added.
            if (blocks.Count != numofBlocks)
            {
                blocks.Add(new ImageBlock()
                {
                    bytes = imageBytes.GetRange(i * (int)blockSize, imageBytes.Count - (int)(i * blockSize)),
                    ImageBlockNumber = i
                });
            }
            return blocks;
        }
    }
}
