/*
 * Collection read model filled from a CollectionSummaryDto by matching property names through
 * reflection, and refreshed from another instance of itself through UpdateFromSummary. The
 * constructor copies only properties whose names appear on both types; UpdateFromSummary copies
 * every readable, writable property declared here and then calls UpdateEntityDtoBase.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using Melvetor.Squid.Lite.Extensions;
using System;
using System.Linq;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Collections
{
    public class CCollectionSummaryDto : EntityDtoBase
    {
        public CCollectionSummaryDto() { }

        public CCollectionSummaryDto(CollectionSummaryDto dto) : base(dto)
        {
            if (dto == null) return;

            //Write to the This object the values of the Summary fields
            var sourceProps = typeof(CollectionSummaryDto).GetTypeInfo().DeclaredProperties;
            var destProps = typeof(CCollectionSummaryDto).GetTypeInfo().DeclaredProperties;

            foreach (var property in sourceProps)
            {
                // Only properties declared directly on each type are compared, so a source
                // property with no same-named counterpart here is ignored; matching names must
                // also have assignable types, or SetValue throws.
                var newProp = destProps.FirstOrDefault(b => b.Name == property.Name);
                if (newProp != null && newProp.CanWrite && property.CanRead)
                {
                    var value = property.GetValue(dto);
                    newProp.SetValue(this, value);
                }
            }
        }

        /// <summary>
        /// updateVersion defaults to true, unlike the brand and category summaries.
        /// </summary>
        public void UpdateFromSummary(CCollectionSummaryDto dto, bool updateVersion = true)
        {
            if (dto == null)
                return;

            //Populate SummaryDto
            var sourceProps = typeof(CCollectionSummaryDto).GetTypeInfo().DeclaredProperties;
            foreach (var p in sourceProps)
            {
                if (p.CanWrite && p.CanRead)
                {
                    p.SetValue(this, p.GetValue(dto));
                }
            }

            
            this.UpdateEntityDtoBase(dto, updateVersion);
        }


        public string Name { get; set; }
        public string Description { get; set; }

        public bool Active { get; set; }

        /// <summary>
        /// StartDate always has a value; EndDate may be null.
        /// </summary>
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }

        public Guid TemplateId { get; set; }
        public string TemplateName { get; set; }
    }
}
