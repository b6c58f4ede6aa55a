using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.PrinterApi.Contract
{
    /// <summary>
    /// Exposes tag identity and print context from a tag-printed event.
    /// </summary>
    public interface ITagPrintedEventArgs
    {
        /// <summary>
        /// Gets the tag number that was printed.
        /// </summary>
        string TagNumber { get; }

        /// <summary>
        /// Gets the print model that triggered the tag print.
        /// </summary>
        PrintModel PrintModel { get; }
    }
}
