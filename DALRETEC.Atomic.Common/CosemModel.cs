/*
 * Converts an OBIS code string into bytes and returns the ConvertToHexStringWithout result for
 * them.
 */
using System;
using System.Linq;

using Contracts;

namespace DALRETEC.Atomic.Common
{
    public class CosemModel
    {
        public static string ObisToLogical(string logical)
        {
            try
            {
                string[] logicies = logical.Split('-', ':', '.');

                byte[] obisbytes = logicies.Select(s1 => Convert.ToByte(s1)).ToArray();

                string toCloseSelect = obisbytes.ConvertToHexStringWithout();

                return toCloseSelect;
            }
            catch (Exception)
            {
                throw;
            }
        }


    }
}
