/*
 * Read model of a settings profile: name, application type, and the user group's id and name.
 */
using System;

namespace Torrimex.Client.Model.Dto.AppSettings
{
    public class ApplicationSettingProfileSummaryDto : EntityDtoBase
    {
        public string Name { get; set; }
        public string ApplicationType { get; set; }
        public Guid UserGroupId { get; set; }
        public string UserGroupName { get; set; }
    }
}
