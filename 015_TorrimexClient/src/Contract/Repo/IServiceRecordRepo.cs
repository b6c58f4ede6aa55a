/*
 * Declares the client contract for service records and extends the media-upload contract for
 * ServiceRecordDetailDto. Reads return summaries as a page or a continuation result, and details
 * one at a time by id or as a list from a GetServiceRecordsDto.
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
    public interface IServiceRecordRepo : IUploadMediaRepo<ServiceRecordDetailDto>
    {
        Task<PageResult<ServiceRecordSummaryDto>> QueryServiceRecords(
            string oDataQueryOptions = null);

        Task<PageResult<ServiceRecordSummaryDto>> QueryServiceRecords(
            IRestQuery<ServiceRecordSummaryDto> query);

        Task<IQueryResult<ServiceRecordSummaryDto>> QueryServiceRecordsContinuation(
            IRestQuery<ServiceRecordSummaryDto> query);

        Task<ServiceRecordDetailDto> GetDetail(Guid id);

        Task<List<ServiceRecordDetailDto>> GetDetails(GetServiceRecordsDto dto);

        Task<ServiceRecordDetailDto> CreateServiceRecord(AddServiceRecordDto dto);

        Task<ServiceRecordDetailDto> UpdateServiceRecord(UpdateServiceRecordDto dto);

        /// <summary>
        /// Tags, completion and cancellation each have their own dto and method, separate from the
        /// general update, and each returns the resulting ServiceRecordDetailDto.
        /// </summary>
        Task<ServiceRecordDetailDto> UpdateServiceRecordTags(
            UpdateServiceRecordTagsDto dto);

        Task<ServiceRecordDetailDto> CompleteServiceRecord(CompleteServiceRecordDto dto);

        Task<ServiceRecordDetailDto> CancelServiceRecord(CancelServiceRecordDto dto);

        Task<bool> Delete(Guid id);
    }
}
