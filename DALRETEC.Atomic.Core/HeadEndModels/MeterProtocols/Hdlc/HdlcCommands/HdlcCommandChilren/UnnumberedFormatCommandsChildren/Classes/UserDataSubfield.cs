/*
 * Carries a user data identifier and its flag list without checking their sizes; encoding with
 * toByteList throws NotImplementedException.
 */
using System;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.HdlcCommandChilren.UnnumberedFormatCommandsChildren.Classes
{
    public class UserDataSubfield
    {
        //3 bits
        public byte UserDataIdentifier { get; set; }
        //array of length 5 bits
        public List<bool> UserDataField { get; set; }


        public List<byte> toByteList()
        {
            throw new NotImplementedException();
        }
    }
}
