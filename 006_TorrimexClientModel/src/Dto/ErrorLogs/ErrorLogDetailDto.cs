/*
 * Error log summary plus the stored serialized exception text.
 */
namespace Torrimex.Client.Model.Dto.ErrorLogs
{
	public class ErrorLogDetailDto : ErrorLogSummaryDto
    {
        public string SerializedException { get; set; }
    }
}
