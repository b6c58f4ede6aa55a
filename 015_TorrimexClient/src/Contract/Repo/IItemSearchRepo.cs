using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.ItemSearch;
using Torrimex.Client.Model.Query;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Interface for repository for 
    /// ItemSearch CRUD operations against the Squid Web Api
    /// </summary>
    /// <remarks>
    /// This interface declares all public methods for repositories.
    /// Method XML docs should be kept in sync with concrete implementation.
    /// </remarks>
    /// <see cref="ItemSearchRepo"/>
    /// <seealso cref="IBaseWebRepo"/>
    public interface IItemSearchRepo : IBaseWebRepo
    {
        Task<PageResult<ItemSearchSummaryDto>> QueryItemSearches(string oDataQueryOptions = null);
        Task<PageResult<ItemSearchSummaryDto>> QueryItemSearches(IRestQuery<ItemSearchSummaryDto> query);
        /// <summary>
        /// Continuation of an initial item search query. It returns IQueryResult rather than
        /// PageResult.
        /// </summary>
        Task<IQueryResult<ItemSearchSummaryDto>> QueryItemSearchesContinuation(IRestQuery<ItemSearchSummaryDto> query);
        Task<ItemSearchDetailDto> GetItemSearch(Guid id);
        /// <summary>
        /// Create and Update both return AddItemSearchResultDto, not the detail Dto.
        /// </summary>
        Task<AddItemSearchResultDto> Create(AddItemSearchDto dto);
        Task<AddItemSearchResultDto> Update(UpdateItemSearchDto updateDto);
        /// <summary>
        /// StartSearch needs only the search id, while EndSearch takes a Dto.
        /// </summary>
        Task<bool> StartSearch(Guid id);
        Task<bool> EndSearch(ItemSearchEndDto dto);
        /// <summary>
        /// Returns the detail Dto rather than a bool.
        /// </summary>
        Task<ItemSearchDetailDto> FoundItems(ItemSearchFoundDto dto);
    }
}
