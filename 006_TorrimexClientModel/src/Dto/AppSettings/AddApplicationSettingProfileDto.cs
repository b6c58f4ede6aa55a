/*
 * Request to create a settings profile for an application type and user group, holding its setting
 * tree.
 */
using System;

namespace Torrimex.Client.Model.Dto.AppSettings
{
    public class AddApplicationSettingProfileDto
    {
        public string Name { get; set; }
        public string ApplicationType { get; set; }
        public Guid UserGroupId { get; set; }
        public AppSettingDto ApplicationSettings { get; set; }
    }
}
