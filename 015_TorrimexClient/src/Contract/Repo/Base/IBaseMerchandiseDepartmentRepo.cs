using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.BulkUpsert;
using Torrimex.Client.Model.Dto.MerchandiseDepartments;
using Torrimex.Client.Model.Query;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Base
{
    public interface IBaseMerchandiseDepartmentRepo : IBaseWebRepo
    {
        /// <summary>
        /// Optional OData query options for the department list; when null, the query is sent
        /// without options and returns the first page.
        /// </summary>
        Task<PageResult<MerchandiseDepartmentSummaryDto>> QueryMerchandiseDepartments(string oDataQueryOptions = null);

        /// <summary>
        /// Same page query, built from a typed query object instead of a raw OData string.
        /// </summary>
        Task<PageResult<MerchandiseDepartmentSummaryDto>> QueryMerchandiseDepartments(IRestQuery<MerchandiseDepartmentSummaryDto> query);

        /// <summary>
        /// Returns a continuation result, so later pages of departments can be read from the same
        /// query.
        /// </summary>
        Task<IQueryResult<MerchandiseDepartmentSummaryDto>> QueryMerchandiseDepartmentsContinuation(IRestQuery<MerchandiseDepartmentSummaryDto> query);

        Task<MerchandiseDepartmentDetailDto> GetMerchandiseDepartment(Guid id);

        Task<MerchandiseDepartmentDetailDto> CreateMerchandiseDepartment(AddMerchandiseDepartmentDto addDto);

        Task<MerchandiseDepartmentDetailDto> UpdateMerchandiseDepartment(UpdateMerchandiseDepartmentDto updateDto);

        /// <summary>
        /// Returns false when the delete does not succeed; dependent records are not handled here.
        /// </summary>
        Task<bool> DeleteMerchandiseDepartment(Guid id);

        /// <summary>
        /// Bulk upsert merchandise departments - creates new ones or updates existing by code
        /// </summary>
        /// <param name="items">List of merchandise departments to upsert</param>
        /// <returns>List of results indicating success/failure for each item</returns>
        Task<IList<BulkUpsertResultDto>> BulkUpsertMerchandiseDepartments(IList<BulkUpsertDimItemDto> items);
    }
}
