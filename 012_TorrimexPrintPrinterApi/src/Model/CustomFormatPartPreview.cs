using System.Collections.Generic;

namespace Torrimex.Print.PrinterApi.Model
{
    /// <summary>
    ///     One row of the editor's preview: which part, what it read the value from, and what came
    ///     out.
    /// </summary>
    public class CustomFormatPartPreview
    {
        /// <summary>
        /// Plain data with no change notices, unlike the bindable model types.
        /// </summary>
        public int Index { get; set; }

        public string Source { get; set; }

        public string Output { get; set; }

        public CustomFormatPreviewOutcome Outcome { get; set; }

        public string FailureDetail { get; set; }
    }

    /// <summary>
    ///     The assembled preview of a format.
    /// </summary>
    public class CustomFormatPreviewResult
    {
        /// <summary>
        ///     The whole assembled string.
        /// </summary>
        public string Output { get; set; }

        /// <summary>
        ///     In part order.
        /// </summary>
        public IList<CustomFormatPartPreview> Parts { get; set; } = new List<CustomFormatPartPreview>();

        /// <summary>
        /// Describes the whole string; each row in Parts carries its own outcome.
        /// </summary>
        public CustomFormatPreviewOutcome Outcome { get; set; }

        /// <summary>
        ///     What to show under the output panel when something went wrong.
        /// </summary>
        public string FailureDetail { get; set; }

        /// <summary>
        ///     The sample values the preview was evaluated against, by sub-string name.
        /// </summary>
        public IDictionary<string, string> SampleValues { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>
    ///     The two samples a format is judged against separately.
    /// </summary>
    public class CustomFormatPreviewPair
    {
        /// <summary>
        /// Neither result is created here, so Typical or Short may be null.
        /// </summary>
        public CustomFormatPreviewResult Typical { get; set; }

        public CustomFormatPreviewResult Short { get; set; }
    }
}
