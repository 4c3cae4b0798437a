/*
 * Fixed-size array of TLV values. The constructor allocates len slots, each starting null.
 */
namespace Contracts {
    public class TlvStruct{

        public TLV[] tlvs;

        public int len { get; set; }

        public TlvStruct(int len) {
            this.len = len;
            tlvs = new TLV[len];
        }
    }
}
