using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Dto.ProductFamilies;
using Torrimex.Client.Model.Query;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Base
{
    public interface IBaseProductFamilyRepo : IBaseWebRepo
    {
        /// <summary>
        /// Optional OData query options; when null, the query is sent without options and returns
        /// the first page of families.
        /// </summary>
        Task<PageResult<ProductFamilySummaryDto>> QueryProductFamilies(string oDataQueryOptions = null);

        /// <summary>
        /// Same page query, built from a typed query object instead of a raw OData string.
        /// </summary>
        Task<PageResult<ProductFamilySummaryDto>> QueryProductFamilies(IRestQuery<ProductFamilySummaryDto> query);

        /// <summary>
        /// Returns a continuation result, so later pages can be read from the same query.
        /// </summary>
        Task<IQueryResult<ProductFamilySummaryDto>> QueryProductFamiliesContinuation(IRestQuery<ProductFamilySummaryDto> query);

        Task<ProductFamilyDetailDto> GetProductFamily(Guid id);

        Task<ProductFamilyDetailDto> CreateProductFamily(AddProductFamilyDto addDto);

        /// <summary>
        /// Changes only the family record itself; SKU membership is changed through AssignSkus and
        /// UpdateFamilySkus.
        /// </summary>
        Task<ProductFamilyDetailDto> UpdateProductFamily(UpdateProductFamilyDto updateDto);

        /// <summary>
        /// Has no unlink argument; the overload below states that deletion fails when SKUs are
        /// still linked and unlink is false.
        /// </summary>
        Task<bool> DeleteProductFamily(Guid id);

        /// <summary>
        /// Delete a product family with optional SKU unlinking
        /// </summary>
        /// <param name="id">The product family ID</param>
        /// <param name="unlink">If true, skus will be unlinked (reassigned to NULL default family) before deletion. 
        /// If false and skus are linked, deletion will fail.</param>
        /// <returns>True if deletion was successful</returns>
        Task<bool> DeleteProductFamily(Guid id, bool unlink);

        /// <summary>
        /// Get SKUs in a product family
        /// </summary>
        /// <param name="id">The product family ID</param>
        /// <returns>List of SKU summary DTOs for SKUs that belong to the family</returns>
        Task<IList<SkuSummaryDto>> GetFamilySkus(Guid id);

        /// <summary>
        /// Get SKUs in a product family with enhanced details including customs value
        /// </summary>
        /// <param name="id">The product family ID</param>
        /// <returns>List of detailed SKU DTOs with customs value included</returns>
        Task<IList<SkuDetailDto>> GetFamilySkusDetailed(Guid id);

        /// <summary>
        /// Assign SKUs to this product family
        /// </summary>
        /// <param name="assignDto">DTO containing SKU codes to assign</param>
        /// <returns>True if assignment was successful</returns>
        Task<bool> AssignSkus(AssignSkusToFamilyDto assignDto);

        /// <summary>
        /// Update SKUs in a product family with custom export insurance values
        /// </summary>
        /// <param name="updateDto">DTO containing SKU code and CustomExportInsurance pairs to update</param>
        /// <returns>Update result with count of unmatched SKUs</returns>
        Task<UpdateProductFamilySkusResultDto> UpdateFamilySkus(UpdateProductFamilySkusDto updateDto);
    }
}
