/*
 * Creates items from a print model, one at a time or in bulk for tag number batches, and validates
 * place creation; GetLastException returns a WebRepoException.
 */
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Print.PrinterApi.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IItemCreatorService
    {
        Task<ItemDetailDto> CreateSingleItemAsync(PrintModel printModel);

        Task<bool> BulkCreateItemsAsync(PrintModel printModel, List<TagNumberBatch> tagNumbers);

        WebRepoException GetLastException();

        Task<bool> ValidateCreatePlaceAsync();
    }
}
