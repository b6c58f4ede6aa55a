using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.BulkUpsert;
using Torrimex.Client.Model.Dto.Suppliers;
using Torrimex.Client.Model.Query;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Base
{
    public interface IBaseSupplierRepo : IBaseWebRepo
    {
        /// <summary>
        /// Optional OData query options; when null, the query is sent without options and returns
        /// the first page of suppliers.
        /// </summary>
        Task<PageResult<SupplierSummaryDto>> QuerySuppliers(string oDataQueryOptions = null);

        /// <summary>
        /// Same page query, built from a typed query object instead of a raw OData string.
        /// </summary>
        Task<PageResult<SupplierSummaryDto>> QuerySuppliers(IRestQuery<SupplierSummaryDto> query);

        /// <summary>
        /// Returns a continuation result, so later pages can be read from the same query.
        /// </summary>
        Task<IQueryResult<SupplierSummaryDto>> QuerySuppliersContinuation(IRestQuery<SupplierSummaryDto> query);

        Task<SupplierDetailDto> GetSupplier(Guid id);

        Task<SupplierDetailDto> CreateSupplier(AddSupplierDto addDto);

        Task<SupplierDetailDto> UpdateSupplier(UpdateSupplierDto updateDto);

        /// <summary>
        /// Returns false when the delete does not succeed.
        /// </summary>
        Task<bool> DeleteSupplier(Guid id);

        /// <summary>
        /// Bulk upsert suppliers - creates new ones or updates existing by code
        /// </summary>
        /// <param name="items">List of suppliers to upsert</param>
        /// <returns>List of results indicating success/failure for each item</returns>
        Task<IList<BulkUpsertResultDto>> BulkUpsertSuppliers(IList<BulkUpsertDimItemDto> items);
    }
}
