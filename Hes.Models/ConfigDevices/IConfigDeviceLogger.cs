/*
 * Contract for recording a device-configuration outcome, either from reading qualities or from an
 * explicit success flag.
 */
using System.Collections.Generic;
using Contracts;

namespace Hes.Models.ConfigDevices
{
    public interface IConfigDeviceLogger
    {
          void log(List<ReadingQuality> readingQualities, string additionalMessage);
          void log(bool success, string additionalMessage);
    }
}
