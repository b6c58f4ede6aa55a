/*
 * Season summary with copy and in-place update helpers, all driven by reflection over declared
 * properties. The copy constructor fills a new object, while UpdateFromSummary and
 * UpdateFromDetail overwrite an existing one. UpdateFromDetail writes detail-level properties and
 * then calls UpdateFromSummary, which copies the summary properties and ends with
 * UpdateEntityDtoBase, so each level is written in turn from the most derived down to the base.
 */
using System;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Seasons
{
    public class SeasonSummaryDto : EntityDtoBase
    {
        public SeasonSummaryDto() { }

        public SeasonSummaryDto(SeasonSummaryDto dto) : base(dto)
        {
            if (dto == null) return;

            var properties = typeof(SeasonSummaryDto).GetTypeInfo().DeclaredProperties;

            foreach (var p in properties)
            {
                if (p.CanWrite && p.CanRead)
                {
                    p.SetValue(this, p.GetValue(dto));
                }
            }
        }

        public string Name { get; set; }

        public string Code { get; set; }

        public DateTimeOffset? StartDate { get; set; }

        public DateTimeOffset? EndDate { get; set; }

        /// <summary>
        /// Copies Name, Code, StartDate and EndDate, then passes updateVersion unchanged to
        /// UpdateEntityDtoBase; a null dto leaves this object untouched.
        /// </summary>
        public void UpdateFromSummary(SeasonSummaryDto dto, bool updateVersion = false)
        {
            if (dto == null) return;

            var properties = typeof(SeasonSummaryDto).GetTypeInfo().DeclaredProperties;

            foreach (var p in properties)
            {
                if (p.CanWrite && p.CanRead)
                {
                    p.SetValue(this, p.GetValue(dto));
                }
            }

            this.UpdateEntityDtoBase(dto, updateVersion);
        }

        public void UpdateFromDetail(SeasonDetailDto dto, bool updateVersion = false)
        {
            if (dto == null) return;

            var properties = typeof(SeasonDetailDto).GetTypeInfo().DeclaredProperties;

            foreach (var p in properties)
            {
                // Properties for which IsNonStringEnumerable returns true are skipped and keep
                // their current value.
                if (Melvetor.Squid.Lite.Extensions.ReflectionExtensions.IsNonStringEnumerable(p))
                    continue;

                if (p.CanWrite && p.CanRead)
                {
                    p.SetValue(this, p.GetValue(dto));
                }
            }

            // Detail-level properties are written before the summary and base ones, and dto is
            // passed on as a SeasonSummaryDto.
            this.UpdateFromSummary(dto, updateVersion);
        }
    }
}
