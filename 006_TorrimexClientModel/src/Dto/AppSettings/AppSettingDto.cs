/*
 * One node of a settings tree: named, optionally grouped, with child nodes in Objects and
 * key-value settings in Properties, both starting empty.
 */
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.AppSettings
{
    public class AppSettingDto
    {
        public string Name { get; set; }

        public string GroupName { get; set; }

        public List<AppSettingDto> Objects { get; set; } = new List<AppSettingDto>();
        public List<AppSettingPropertyDto> Properties { get; set; } = new List<AppSettingPropertyDto>();
    }
}
