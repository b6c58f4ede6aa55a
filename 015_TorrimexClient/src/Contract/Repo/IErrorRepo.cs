/*
 * Declares writing to the web API error log and reading it back. Exceptions default to
 * ErrorLevel.Error and plain messages to ErrorLevel.Unhandled. LogError sends a prepared
 * AddErrorLogDto. Writes and deletes report success as a bool, and queries follow the OData
 * string, typed page and continuation pattern.
 */
using System;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.ErrorLogs;
using Torrimex.Client.Model.Query;
using Melvetor.Squid.Contract.Enums;

namespace Torrimex.Client.Contract.Repo
{
    public interface IErrorRepo : IBaseWebRepo
    {
        Task<bool> LogException(Exception ex, ErrorLevel level = ErrorLevel.Error);
        Task<bool> LogException(string message, Exception ex, ErrorLevel level = ErrorLevel.Error);
        Task<bool> LogMessage(string message, ErrorLevel level = ErrorLevel.Unhandled);
        Task<bool> LogError(AddErrorLogDto error);
        Task<PageResult<ErrorLogSummaryDto>> QueryErrorLogs(string oDataQueryOptions = null);
        Task<PageResult<ErrorLogSummaryDto>> QueryErrorLogs(IRestQuery<ErrorLogSummaryDto> query);
        Task<IQueryResult<ErrorLogSummaryDto>> QueryErrorLogsContinuation(IRestQuery<ErrorLogSummaryDto> query);
        Task<ErrorLogDetailDto> GetErrorLogById(Guid id);
        Task<bool> DeleteErrorLog(Guid id);
    }
}
