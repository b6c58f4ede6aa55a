/*
 * Holds overage settings: an optional overage type, a percentage and a list of quantity ranges,
 * each carrying a fixed extra quantity. GetDefaultRanges supplies a ready table, and
 * GetNewOverageRange extends a table by one range of the same width.
 */
using Torrimex.Print.PrinterApi.Enums;
using System;
using System.Collections.Generic;

namespace Torrimex.Print.PrinterApi.Model
{
    public class OverageSettings
    {
        public Guid Id { get; set; }

        public OverageType? OverageType { get; set; }

        public double Percentage { get; set; }

        public List<OverageRange> Ranges { get; set; }

        public OverageSettings()
        {
            // Starts empty, not with the default table; callers that want defaults must assign
            // GetDefaultRanges() themselves.
            Ranges = new List<OverageRange>();
        }

        public static List<OverageRange> GetDefaultRanges()
        {
            // Ranges are contiguous and inclusive, each StartQty being the previous EndQty plus
            // one, covering 0 to 2000. ExtraQty steps up from 2 to 10 as quantities grow; for
            // example, 500 lies in the 451–500 range, whose ExtraQty is 5. Each call builds a new
            // list, so editing it doesn't affect other callers.
            return new List<OverageRange>
            {
                new OverageRange {StartQty = 0, EndQty = 20, ExtraQty = 2},
                new OverageRange {StartQty = 21, EndQty = 30, ExtraQty = 2},
                new OverageRange {StartQty = 31, EndQty = 40, ExtraQty = 2},
                new OverageRange {StartQty = 41, EndQty = 50, ExtraQty = 2},
                new OverageRange {StartQty = 51, EndQty = 60, ExtraQty = 2},
                new OverageRange {StartQty = 61, EndQty = 110, ExtraQty = 3},
                new OverageRange {StartQty = 111, EndQty = 140, ExtraQty = 3},
                new OverageRange {StartQty = 141, EndQty = 160, ExtraQty = 3},
                new OverageRange {StartQty = 161, EndQty = 220, ExtraQty = 4},
                new OverageRange {StartQty = 221, EndQty = 300, ExtraQty = 4},
                new OverageRange {StartQty = 301, EndQty = 350, ExtraQty = 4},
                new OverageRange {StartQty = 351, EndQty = 400, ExtraQty = 4},
                new OverageRange {StartQty = 401, EndQty = 450, ExtraQty = 4},
                new OverageRange {StartQty = 451, EndQty = 500, ExtraQty = 5},
                new OverageRange {StartQty = 501, EndQty = 550, ExtraQty = 5},
                new OverageRange {StartQty = 551, EndQty = 650, ExtraQty = 5},
                new OverageRange {StartQty = 651, EndQty = 710, ExtraQty = 6},
                new OverageRange {StartQty = 711, EndQty = 790, ExtraQty = 6},
                new OverageRange {StartQty = 791, EndQty = 870, ExtraQty = 6},
                new OverageRange {StartQty = 871, EndQty = 950, ExtraQty = 6},
                new OverageRange {StartQty = 951, EndQty = 1030, ExtraQty = 10},
                new OverageRange {StartQty = 1031, EndQty = 1130, ExtraQty = 10},
                new OverageRange {StartQty = 1131, EndQty = 1250, ExtraQty = 10},
                new OverageRange {StartQty = 1251, EndQty = 1400, ExtraQty = 10},
                new OverageRange {StartQty = 1401, EndQty = 1600, ExtraQty = 10},
                new OverageRange {StartQty = 1601, EndQty = 2000, ExtraQty = 10}
            };
        }

    }

    public class OverageRange
    {
        public int StartQty { get; set; }

        public int EndQty { get; set; }

        public int ExtraQty { get; set; }

        /// <summary>
        /// Returns an all-zero range for null input; otherwise the next range starts just after
        /// last and keeps its width and ExtraQty. Example: last 1601–2000 with extra 10 gives
        /// StartQty 2001, EndQty 2001 + 399 = 2400, ExtraQty 10.
        /// </summary>
        public static OverageRange GetNewOverageRange(OverageRange last)
        {
            if (last == null)
            {
                return new OverageRange();
            }

            var newRange = new OverageRange()
            {
                StartQty = last.EndQty + 1,
                EndQty = last.EndQty + 1 + (last.EndQty - last.StartQty),
                ExtraQty = last.ExtraQty
            };

            return newRange;
        }
    }
}
