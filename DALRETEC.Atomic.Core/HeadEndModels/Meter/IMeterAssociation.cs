/*
 * Contract for opening an association at public, low or high level. Only the low level takes
 * password bytes, a ciphering flag and a maximum receive PDU size.
 */
using Contracts;

using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter
{
    public interface IMeterAssociation
    {
        AssociationResult PublicAssociation();
        AssociationResult LowLevelAssociation(List<byte> llsPass, bool ciphering, ushort maxRecPduSize);
        AssociationResult HighLevelAssociation();
    }
}
