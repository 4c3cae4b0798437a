/*
 * Exception-response APDU with no fields of its own; everything comes from XDLMS_APDU.
 */
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class ExceptionResponse : XDLMS_APDU
    {
        public ExceptionResponse() : base() { }

    }
}
