/*
 * Fetches either the detail DTO or the summary DTO of a single item described by a print model.
 */
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Print.PrinterApi.Model;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IItemQueryService
    {
        Task<ItemDetailDto> GetSingleItemDetailAsync(PrintModel printModel);

        Task<ItemSummaryDto> GetSingleItemSummaryAsync(PrintModel printModel);
    }
}
