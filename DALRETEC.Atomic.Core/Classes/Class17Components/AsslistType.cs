/*
 * Builds an asslist_element array from decoded TLV nodes, one element per TLV and in the same
 * order. An empty input throws, and any exception raised while parsing an element is rethrown
 * unchanged.
 */
using Contracts;
using System;

namespace DALRETEC.Atomic.Core.Classes.Class17Components
{
    public class AsslistType
    {
        public asslist_element[] asslist_elements { get; set; }

        public static AsslistType fillByTlv(TLV[] tlvs)
        {
            try
            {
                AsslistType assList = new AsslistType();
                // Empty input is rejected instead of giving an empty list, so the message always
                // reports a length of 0.
                if (tlvs.Length == 0)
                    throw new Exception(string.Format("SAP Length Problem : SAP len = {0}", tlvs.Length));
                
                assList.asslist_elements = new asslist_element[tlvs.Length];

                for (int i = 0; i < tlvs.Length; i++)
                {
                    assList.asslist_elements[i] = asslist_element.fillByTlv(tlvs[i]);
                }

                return assList;
            }
            catch (Exception)
            {
                throw;
            }

        }
    }
}
