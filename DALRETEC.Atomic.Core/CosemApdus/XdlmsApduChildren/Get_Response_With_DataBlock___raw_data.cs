/*
 * Block-transfer get response whose block carries raw data. It has fields for the TLV and for
 * per-item results, decoded values and access errors.
 */
using System.Collections.Generic;
using Contracts;
using static Contracts.Data_Formats;
using static Contracts.Enums;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using static DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.HeadEndClasses;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Get_Response_With_DataBlock___raw_data : Get_Response_With_Datablock
    {
        public override TAG tag
        {
            get
            {
                return TAG.Get_Response_With_DataBlock___raw_data;
            }
        }

        /// <summary>
        /// None of these fields is set here, so they stay null until a decoder assigns them.
        /// </summary>
        public TLV tlv;
        public List<Get_Data_Result> results;
        public List<DataTLV> dataTlvs;
        public List<Data_Access_Result> data_access_results;
    }
}
