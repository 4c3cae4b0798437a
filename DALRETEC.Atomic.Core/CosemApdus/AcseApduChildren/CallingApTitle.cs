/*
 * Encodes a hex system title string as a two-level tag-length structure.
 */
using System.Collections.Generic;
using Contracts;

namespace DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren
{
    public class CallingApTitle
    {
        private string _SysTitle;

        public CallingApTitle(string SysTitle)
        {
            _SysTitle = SysTitle;
        }

        /// <summary>
        /// The inner length is the decoded byte count, and the outer length counts the whole inner
        /// list; an 8-byte title gives 10 inner bytes and 12 bytes in total.
        /// </summary>
        public List<byte> ToByteList()
        {
            List<byte> lst = new List<byte>();
            lst.Add(0x04);
            List<byte> SysTitleBytes = Utility.FillBytesByHexString(_SysTitle);
            lst.Add((byte)SysTitleBytes.Count);
            lst.AddRange(SysTitleBytes);

            List<byte> lst2 = new List<byte>();
            lst2.Add(0xA6);
            lst2.Add((byte)lst.Count);
            lst2.AddRange(lst);
            return lst2;
        }
    }
}
