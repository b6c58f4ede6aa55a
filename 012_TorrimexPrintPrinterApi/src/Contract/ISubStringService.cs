using System.Collections.Generic;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.PrinterApi.Contract
{
    /// <summary>
    /// Builds Bartender substring lists from SKU, item, and printer-side source data.
    /// </summary>
    public interface ISubStringService
    {
        /// <summary>
        /// Gets printable substrings from a SKU summary DTO.
        /// </summary>
        /// <param name="skuDetailDto">The SKU summary.</param>
        /// <returns>A substring list.</returns>
        IList<SubstringPropertyModel> GetSubStringList(SkuDetailDto skuDetailDto);

        /// <summary>
        /// Gets printable substrings from an item DTO.
        /// </summary>
        /// <param name="itemDetail">The item detail.</param>
        /// <returns>A substring list.</returns>
        IList<SubstringPropertyModel> GetSubStringList(ItemDetailDto itemDetail);

        /// <summary>
        /// Filters a substring list down to values that should be shown for print preparation.
        /// </summary>
        /// <param name="fullList">The full substring list.</param>
        /// <returns>The visible substring list.</returns>
        IList<SubstringPropertyModel> GetVisibleSubStringList(IList<SubstringPropertyModel> fullList);

        /// <summary>
        /// Merges two substring lists, preferring the primary list.
        /// </summary>
        /// <param name="primary">The primary substring list.</param>
        /// <param name="secondary">The secondary substring list.</param>
        /// <returns>The merged substring list.</returns>
        IList<SubstringPropertyModel> MergeSubStringList(IList<SubstringPropertyModel> primary, IList<SubstringPropertyModel> secondary);
    }
}
