/*
 * Tags ACSE packets as ACSE_APDU and places their one-byte type field at offset 8, just past the
 * wrapper.
 */
namespace DALRETEC.Atomic.Core.CosemApdus
{
    public class ACSE_APDU : APDU
    {
        public const uint index_Xlms_apdu_enum = Wrapper.index + Wrapper.sizeOF;
        public const uint sizeOF_Xlms_apdu_enum= 1;
        public override TAG tag { get{ return TAG.ACSE_APDU; } }
       

        public ACSE_APDU():base()
        {
            
        }

    }
}
