/*
 * Describes a tag filter by memory bank, bit offset, bit length and mask string; the constructor
 * stores the values as given and does not check that the length and the mask agree.
 */
namespace Melvetor.Squid.Hardware.Model
{
    using Melvetor.Squid.Hardware.Enum;

    public class UhfFilter
    {
        public UhfFilter(UhfRfidMemoryBank bank, int bitOffset, int bitLength, string mask)
        {
            MemoryBank = bank;
            BitOffset = bitOffset;
            BitLength = bitLength;
            Mask = mask;
        }

        public UhfRfidMemoryBank MemoryBank { get; set; }
        public int BitOffset { get; set; }
        public int BitLength { get; set; }
        public string Mask { get; set; }
    }
}
