/*
 * Declares the client contract for report preferences. Reads return summaries as a page or as a
 * continuation result, while create, update and get by id return the detail dto.
 */
using System;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.ReportPreferences;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo
{
    public interface IReportPreferenceRepo : IBaseWebRepo
    {
        Task<PageResult<ReportPreferenceSummaryDto>> QueryReportPreferences(string oDataQueryOptions = null);

        Task<PageResult<ReportPreferenceSummaryDto>> QueryReportPreferences(
            IRestQuery<ReportPreferenceSummaryDto> query);

        Task<IQueryResult<ReportPreferenceSummaryDto>> QueryReportPreferencesContinuation(
            IRestQuery<ReportPreferenceSummaryDto> query);

        /// <summary>
        /// Create and update take separate input dtos rather than the detail type, and both return
        /// a ReportPreferenceDetailDto.
        /// </summary>
        Task<ReportPreferenceDetailDto> CreateReportPreference(
            AddReportPreferenceDto addDto);

        Task<ReportPreferenceDetailDto> UpdateReportPreference(
            UpdateReportPreferenceDto updateDto);

        Task<bool> Delete(Guid id);

        Task<ReportPreferenceDetailDto> GetReportPreferenceById(Guid id);
    }
}
