/*
 * Request to change a settings profile, identified by Id, with a new name, group and setting tree.
 */
using System;

namespace Torrimex.Client.Model.Dto.AppSettings
{
    public class UpdateApplicationSettingProfileDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid UserGroupId { get; set; }
        public AppSettingDto ApplicationSettings { get; set; }
    }
}
