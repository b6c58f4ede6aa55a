using System.Collections.Generic;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.PrinterApi.Contract
{
    /// <summary>
    /// Persists printed-tag publish retry state for local crash recovery.
    /// </summary>
    public interface ITagPrintedPersistedMessageService
    {
        /// <summary>
        /// Gets all cached printed tags.
        /// </summary>
        /// <returns>The cached printed tags.</returns>
        List<CachedPrintedTag> GetAllCachedPrintedTags();

        /// <summary>
        /// Stores a printed tag for later publish attempts.
        /// </summary>
        /// <param name="model">The print model associated with the tag.</param>
        /// <param name="tagNumber">The printed tag number.</param>
        /// <returns><see langword="true"/> when the tag is available for later publish.</returns>
        bool TryAddPrintedTag(PrintModel model, string tagNumber);

        /// <summary>
        /// Removes a cached tag after successful publish.
        /// </summary>
        /// <param name="cachedTag">The cached tag to remove.</param>
        /// <returns><see langword="true"/> when the cached tag was removed or had already been removed.</returns>
        bool TryDeleteCachedPrintedTag(CachedPrintedTag cachedTag);

        /// <summary>
        /// Moves a failed tag publish to a dead-letter store for operator review.
        /// </summary>
        /// <param name="cachedTag">The failed cached tag.</param>
        /// <returns><see langword="true"/> when the dead-letter record was stored or operator alert fallback ran.</returns>
        bool TryAddDeadLetterTag(CachedPrintedTag cachedTag);
    }
}
