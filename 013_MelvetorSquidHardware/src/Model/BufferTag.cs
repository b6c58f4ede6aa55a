/*
 * Tracks one RFID tag across repeated reads: when it was first and last seen, how many times, on
 * which antenna, and its latest and peak signal strength. Later reads are folded in through the
 * UpdateBufferTag overloads, each of which moves LastReadTime forward, recomputes ReadDtDiff and
 * sends the signal value through UpdateRssi. Reset restarts the timing and the count but keeps the
 * signal values.
 */
namespace Melvetor.Squid.Hardware.Model
{
    using Melvetor.Squid.Hardware.Contract.Model;
    using System;

    public class BufferTag : IRfidTag
    {
        public string TagNumber { get; private set; }

        public string Tid { get; private set; }

        public string AntennaName { get; set; }

        public DateTimeOffset FirstReadTime { get; private set; }

        public DateTimeOffset LastReadTime { get; private set; }

        public long ReadDtDiff { get; private set; }

        public double MaxRssi { get; private set; }

        public double Rssi { get; private set; }

        public int ReadCount { get; private set; }

        public BufferTag(string tagNumber, double rssi, string tid = null, string antennaName = null, int readCount = 1, DateTimeOffset? firstReadTime = null, DateTimeOffset? lastReadTime = null)
        {
            TagNumber = tagNumber;
            FirstReadTime = firstReadTime ?? DateTimeOffset.UtcNow;
            // When only firstReadTime is given, LastReadTime copies it; when neither is given, the
            // two separate UtcNow calls can differ slightly.
            LastReadTime = lastReadTime ?? firstReadTime ?? DateTimeOffset.UtcNow;
            MaxRssi = Rssi = rssi;
            Tid = tid;
            AntennaName = antennaName;
            ReadCount = readCount;
        }

        public IRfidTag Clone()
        {
            // Shallow copy; the fields are value types or strings, so later updates to either copy
            // do not reach the other.
            return (IRfidTag)MemberwiseClone();
        }

        public virtual void UpdateBufferTag(BufferTag tag)
        {
            LastReadTime = tag.LastReadTime;
            // Span from first to last read in ticks; for reads 2 s apart this gives 20,000,000.
            ReadDtDiff = (LastReadTime - FirstReadTime).Ticks;
            // Adds the other tag's whole count, so merging a tag with ReadCount 3 into one with 5
            // gives 8.
            ReadCount += tag.ReadCount;
            AntennaName = tag.AntennaName;
            UpdateRssi(tag.Rssi);
            // UpdateRssi looks only at the other tag's current Rssi, so its stored peak is
            // compared here as well.
            if (tag.MaxRssi > MaxRssi)
                MaxRssi = tag.MaxRssi;
        }

        public virtual void UpdateBufferTag(DateTimeOffset lastReadDt, double rssi, string antennaName)
        {
            // Passes on the UTC DateTime; assigning it back to the DateTimeOffset property gives
            // an offset of zero.
            UpdateBufferTag(lastReadDt.UtcDateTime, rssi, antennaName);
        }

        public virtual void UpdateBufferTag(DateTime lastReadDt, double rssi, string antennaName)
        {
            LastReadTime = lastReadDt;
            ReadDtDiff = (LastReadTime - FirstReadTime).Ticks;
            ReadCount++;
            AntennaName = antennaName;
            UpdateRssi(rssi);
        }

        public virtual void UpdateBufferTag(double rssi)
        {
            // Takes the current UTC time as the read time and leaves AntennaName unchanged.
            LastReadTime = DateTimeOffset.UtcNow;
            ReadDtDiff = (LastReadTime - FirstReadTime).Ticks;
            ReadCount++;
            UpdateRssi(rssi);
        }

        public void Reset(DateTimeOffset? firstReadTime = null)
        {
            // Rssi and MaxRssi are kept, so the signal peak survives a reset.
            FirstReadTime = LastReadTime = firstReadTime ?? DateTimeOffset.UtcNow;
            ReadDtDiff = 0;
            ReadCount = 1;
        }

        /// <summary>
        /// MaxRssi only ever rises, while Rssi always takes the latest value, even when that value
        /// is weaker.
        /// </summary>
        private void UpdateRssi(double rssi)
        {
            if (rssi > MaxRssi)
                MaxRssi = rssi;
            Rssi = rssi;
        }
    }
}
