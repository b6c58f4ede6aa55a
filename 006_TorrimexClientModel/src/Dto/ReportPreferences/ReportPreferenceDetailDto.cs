/*
 * Extends the report preference summary with the metadata string and with the users as
 * UserSummaryDto objects, in a list the constructor starts empty.
 */
using Torrimex.Client.Model.Dto.Users;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ReportPreferences
{
    public class ReportPreferenceDetailDto : ReportPreferenceSummaryDto
    {
        public string Metadata { get; set; }

        public IList<UserSummaryDto> ReportUsers { get; set; }

        public ReportPreferenceDetailDto()
        {
            ReportUsers = new List<UserSummaryDto>();
        }
    }
}
