using Torrimex.Client.Model.Dto.ExtendedProperties;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    /// <summary>
    /// Supplies substring sources that are not taken directly from a SKU or item DTO.
    /// </summary>
    public interface ISubstringSourceProvider
    {
        /// <summary>
        /// Gets the constant substring names that should be present in the final substring list.
        /// </summary>
        /// <returns>Known constant substring names.</returns>
        IEnumerable<string> GetConstantSubstringNames();

        /// <summary>
        /// Gets item extended-property summaries.
        /// </summary>
        /// <returns>Item extended properties.</returns>
        Task<IList<ExtendedPropertySummaryDto>> GetItemExtendedPropertiesAsync();
    }
}
