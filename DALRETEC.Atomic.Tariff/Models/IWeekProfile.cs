/*
 * Converts a WeekProfile to and from its TLV encoding.
 */
using Contracts;

namespace DALRETEC.Atomic.Tariff.Models
{
    public interface IWeekProfile
    {
        TLV toTLV(WeekProfile w);
        WeekProfile fillByTlv(TLV tlv);
    }
}
