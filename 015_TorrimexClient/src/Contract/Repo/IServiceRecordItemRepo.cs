/*
 * Declares the client contract for service record items and extends the media-upload contract for
 * ServiceRecordItemDetailDto. Reads come as summary pages, a continuation result, one detail by
 * id, or a list of details from a GetServiceRecordItemsDto.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.ServiceRecords;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo
{
    public interface IServiceRecordItemRepo : IUploadMediaRepo<ServiceRecordItemDetailDto>
    {
        Task<PageResult<ServiceRecordItemSummaryDto>> QueryServiceRecordItems(
            string oDataQueryOptions = null);

        Task<PageResult<ServiceRecordItemSummaryDto>> QueryServiceRecordItems(
            IRestQuery<ServiceRecordItemSummaryDto> query);

        Task<IQueryResult<ServiceRecordItemSummaryDto>> QueryServiceRecordItemsContinuation(
            IRestQuery<ServiceRecordItemSummaryDto> query);

        Task<ServiceRecordItemDetailDto> GetDetail(Guid id);
        Task<List<ServiceRecordItemDetailDto>> GetDetails(GetServiceRecordItemsDto dto);

        /// <summary>
        /// Create, update and delete work in batches: each takes one wrapper dto and returns a
        /// list, while the single Delete by id returns only a bool.
        /// </summary>
        Task<List<ServiceRecordItemDetailDto>> CreateServiceRecordItems(
            AddServiceRecordItemsDto dto);

        Task<List<ServiceRecordItemDetailDto>> UpdateServiceRecordItems(
            UpdateServiceRecordItemsDto dto);

        Task<List<DeleteServiceRecordItemDto>> DeleteServiceRecordItems(
            DeleteServiceRecordItemsDto dto);

        Task<bool> Delete(Guid id);
    }
}
