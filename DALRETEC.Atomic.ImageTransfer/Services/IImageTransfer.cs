/*
 * Declares the top-level image transfer operations on a meter; each takes an
 * ImageTransferResultDetail and completes asynchronously.
 */
using System.Threading.Tasks;

using Contracts;

namespace DALRETEC.Atomic.ImageTransfer.Services
{
    public interface IImageTransfer
    {
        Task MeterActivateImage(ImageTransferResultDetail imageTransferResultDetail);
        Task MeterSendImageBlocks(ImageTransferResultDetail imageTransferResultDetail);
        Task MeterImageTransfer(ImageTransferResultDetail imageTransferResultDetail);
    }
}
