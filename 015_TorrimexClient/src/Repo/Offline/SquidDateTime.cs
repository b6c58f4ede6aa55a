using System;

namespace Torrimex.Client.Repo.Offline
{
    /// <summary>
    /// A sync timestamp: a DateTimeOffset that also knows the largest date a SQL server stores.
    /// </summary>
    public readonly struct SquidDateTime
    {
        /// <summary>
        /// Ticks of 9999-12-31 23:59:59.997, the largest SQL datetime, which servers use for
        /// "no date".
        /// </summary>
        public static readonly long SqlMaxDateTicks = new DateTime(9999, 12, 31, 23, 59, 59, 997).Ticks;

        public SquidDateTime(DateTimeOffset value)
        {
            Value = value;
        }

        public DateTimeOffset Value { get; }

        public DateTime UtcDateTime => Value.UtcDateTime;

        public static implicit operator SquidDateTime(DateTimeOffset value) => new SquidDateTime(value);

        public static implicit operator DateTimeOffset(SquidDateTime value) => value.Value;
    }
}
