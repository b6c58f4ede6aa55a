using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo of items.
    /// </summary>
    public interface IItemRepo : IBaseItemRepo, IBaseWebRepo, IUploadMediaRepo<ItemDetailDto>
    {
        /// <summary>
        /// The items whose property (a base field or an extended property) compares to the value.
        /// </summary>
        Task<List<ItemDetailDto>> GetItemsWithProperty(string propertyName, string propertyValue, ComparisonType comparison = ComparisonType.Equal);

        /// <summary>
        /// The details of the items with the given ids.
        /// </summary>
        Task<List<ItemDetailDto>> GetDetailedItems(GetDetailedItemsDto dto);
    }
}
