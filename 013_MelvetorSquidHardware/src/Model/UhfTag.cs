/*
 * UHF tag read that adds protocol fields, an antenna number and an antenna Id to BufferTag, and
 * defines when two tags are the same by TagNumber and Tid. Two tags match when their TagNumbers
 * agree ignoring case and, if the deciding Tid is present, their Tids agree as well. The hash uses
 * TagNumber only.
 */
namespace Melvetor.Squid.Hardware.Model
{
    using System;

    public class UhfTag : BufferTag
    {
        public string Crc { get; set; }

        public string Pc { get; set; }

        public string UserMemory { get; set; }

        public int AntennaNo { get; private set; }

        public Guid AntennaId { get; set; }

        public UhfTag(string tagNumber, double rssi = 0, int antenna = 1,
            string tid = null, string pc = null, string crc = null,
            string userMemory = null, int readCount = 1, DateTimeOffset? firstReadTime = null)
            : base(tagNumber, rssi, tid, antenna.ToString(), readCount, firstReadTime)
        {
            Crc = crc;
            Pc = pc;
            UserMemory = userMemory;
            AntennaNo = antenna;
        }

        public override bool Equals(object obj)
        {
            if (obj != null && obj is UhfTag && string.Equals((obj as UhfTag).TagNumber, TagNumber, StringComparison.InvariantCultureIgnoreCase))
            {
                // Only this instance's Tid decides: when it is empty, any tag with the same
                // TagNumber matches, whatever the other tag's Tid.
                if (string.IsNullOrEmpty(Tid))
                    return true;
                else
                    return string.Equals((obj as UhfTag).Tid, Tid, StringComparison.InvariantCultureIgnoreCase);
            }
            return false;
        }

        public override int GetHashCode()
        {
            int hashCode = -2028587504;
            // Hashes TagNumber case-insensitively and leaves out Tid, so tags that Equals treats
            // as equal always share a hash.
            hashCode = hashCode * -1521134295 + (TagNumber == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(TagNumber));
            return hashCode;
        }

        public static bool operator ==(UhfTag x, UhfTag y)
        {
            if (string.Equals(x?.TagNumber, y?.TagNumber, StringComparison.InvariantCultureIgnoreCase))
            {
                // Here the right operand's Tid decides; two null operands compare equal because
                // both TagNumbers read as null.
                if (string.IsNullOrEmpty(y?.Tid))
                    return true;
                else
                    return string.Equals(x?.Tid, y?.Tid, StringComparison.InvariantCultureIgnoreCase);
            }
            return false;
        }

        public static bool operator !=(UhfTag x, UhfTag y)
        {
            return !(x == y);
        }

        /// <summary>
        /// Merges a later read through UpdateBufferTag, then takes the other tag's antenna number
        /// and Id, and returns this instance.
        /// </summary>
        public UhfTag UpdateTag(UhfTag tag)
        {
            base.UpdateBufferTag(tag);
            AntennaNo = tag.AntennaNo;
            AntennaId = tag.AntennaId;
            return this;
        }
    }
}
