using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.BulkUpsert;
using Torrimex.Client.Model.Dto.Categories;
using Torrimex.Client.Model.Query;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Base
{
    public interface IBaseCategoryRepo : IBaseWebRepo
    {
        /// <summary>
        /// Optional OData query options, for example a filter or ordering; when null, the query is
        /// sent without options and returns the first page.
        /// </summary>
        Task<PageResult<CategorySummaryDto>> QueryCategories(string oDataQueryOptions = null);

        /// <summary>
        /// Same page query, built from a typed query object instead of a raw OData string.
        /// </summary>
        Task<PageResult<CategorySummaryDto>> QueryCategories(IRestQuery<CategorySummaryDto> query);

        /// <summary>
        /// Returns a continuation result, so further pages can be fetched after the first.
        /// </summary>
        Task<IQueryResult<CategorySummaryDto>> QueryCategoriesContinuation(IRestQuery<CategorySummaryDto> query);

        Task<CategoryDetailDto> GetCategory(Guid id);

        Task<CategoryDetailDto> CreateCategory(AddCategoryDto addDto);

        Task<CategoryDetailDto> UpdateCategory(UpdateCategoryDto updateDto);

        /// <summary>
        /// Returns false when the delete does not succeed, rather than a deleted record.
        /// </summary>
        Task<bool> DeleteCategory(Guid id);

        /// <summary>
        /// Bulk upsert categories - creates new ones or updates existing by code
        /// </summary>
        /// <param name="items">List of categories to upsert</param>
        /// <returns>List of results indicating success/failure for each item</returns>
        Task<IList<BulkUpsertResultDto>> BulkUpsertCategories(IList<BulkUpsertDimItemDto> items);
    }
}
