using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Print.PrinterApi.Model
{
    /// <summary>
    ///     One finding from validating a definition.
    /// </summary>
    public class CustomFormatValidationMessage
    {
        public CustomFormatValidationSeverity Severity { get; set; }

        public string Message { get; set; }

        /// <summary>
        ///     The offending part's position, or null when the finding belongs to the format as a
        ///     whole.
        /// </summary>
        public int? PartIndex { get; set; }

        /// <summary>
        /// Leave partIndex null for a finding about the format as a whole.
        /// </summary>
        public static CustomFormatValidationMessage Error(string message, int? partIndex = null)
        {
            return new CustomFormatValidationMessage
            {
                Severity = CustomFormatValidationSeverity.Error,
                Message = message,
                PartIndex = partIndex
            };
        }

        /// <summary>
        /// A warning alone leaves CanSave true.
        /// </summary>
        public static CustomFormatValidationMessage Warning(string message, int? partIndex = null)
        {
            return new CustomFormatValidationMessage
            {
                Severity = CustomFormatValidationSeverity.Warning,
                Message = message,
                PartIndex = partIndex
            };
        }
    }

    /// <summary>
    ///     Everything found wrong with a definition, errors and warnings together.
    /// </summary>
    public class CustomFormatValidationResult
    {
        /// <summary>
        /// Starts empty, which gives CanSave true. HasErrors and HasWarnings enumerate it, so it
        /// must not be null; both can be true at once.
        /// </summary>
        public IList<CustomFormatValidationMessage> Messages { get; set; } = new List<CustomFormatValidationMessage>();

        /// <summary>
        ///     Blocks saving.
        /// </summary>
        public bool HasErrors => Messages.Any(m => m.Severity == CustomFormatValidationSeverity.Error);

        /// <summary>
        ///     Shown, but does not block saving.
        /// </summary>
        public bool HasWarnings => Messages.Any(m => m.Severity == CustomFormatValidationSeverity.Warning);

        /// <summary>
        ///     Whether the definition may be saved: a warning does not prevent it.
        /// </summary>
        public bool CanSave => !HasErrors;
    }
}
