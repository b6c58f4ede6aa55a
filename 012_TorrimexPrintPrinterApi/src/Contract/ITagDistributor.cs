using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    /// <summary>
    /// Provides tag numbers for print jobs.
    /// </summary>
    public interface ITagDistributor
    {
        /// <summary>
        /// Gets the next tag number.
        /// </summary>
        /// <param name="currentTagCount">The zero-based number of tags already distributed.</param>
        /// <returns>The next tag number, or null when no tag is available.</returns>
        Task<string> GetTagNumber(int currentTagCount = 0);
    }
}
