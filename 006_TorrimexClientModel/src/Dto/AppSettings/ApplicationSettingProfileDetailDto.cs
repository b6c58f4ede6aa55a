/*
 * Profile summary plus its settings held as one string and a ProfileUsers list that starts empty.
 */
using Torrimex.Client.Model.Dto.Users;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.AppSettings
{
    public class ApplicationSettingProfileDetailDto : ApplicationSettingProfileSummaryDto
    {
        public string ApplicationSettings { get; set; }

        public IList<UserSummaryDto> ProfileUsers { get; set; } = new List<UserSummaryDto>();
    }
}
