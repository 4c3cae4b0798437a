/*
 * Pairs a Reading with identification bytes, a failure flag and answer bytes.
 */
using Contracts;
using System.Collections.Generic;

namespace Solnevik.Models
{
    public class SolnevikUriReading
    {
        public Reading reading { get; set; }
        public List<byte> DataIdentificationBytes { get; set; }
        public bool failedToSendReceive { get; set; }
        public List<byte> answer { get; set; }

        public SolnevikUriReading()
        {
            // Empty rather than null, so bytes can be appended at once; answer stays null until
            // one is set.
            DataIdentificationBytes = new List<byte>();
            failedToSendReceive = false;
            answer = null;
        }
    }
}
