/*
 * Full template model that copies itself from another detail or summary by reflecting over
 * declared properties, and merges extended property lists through TemplateDetailExtensions.
 * UpdateFromDetail merges the list, then calls UpdateFromSummary, which copies the summary fields
 * and hands the base entity fields to UpdateEntityDtoBase.
 */
using System.Collections.Generic;
using System.Reflection;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Dto.Templates
{
    public class TemplateDetailDto : TemplateSummaryDto
    {
        /// <summary>
        /// The record an offline sync keeps for this entity type; the sync finds it by name.
        /// </summary>
        public static Model.Sync.RepoSyncRecord ConfigureRepoSyncRecord(string entityName) =>
            new Model.Sync.RepoSyncRecord { Id = System.Guid.NewGuid(), EntityName = entityName };

        public TemplateDetailDto() : base()
        {
        }

        public TemplateDetailDto(TemplateDetailDto dto) : base(dto)
        {
            if (dto == null) return;
            // DeclaredProperties covers only properties declared on this class, so here it copies
            // TemplateExtendedPropertyList by reference and both objects then share one list.
            var typeInfo = typeof(TemplateDetailDto);
            var props = typeInfo.GetTypeInfo().DeclaredProperties;
            foreach (var prop in props)
            {
                
                if (!prop.CanWrite || !prop.CanRead)
                {
                    continue;
                }
                var val = prop.GetValue(dto);
                {
                    prop.SetValue(this, val);
                }
            }
        }
        public IList<TemplateExtendedPropertyDto> TemplateExtendedPropertyList { get; set; }

        public void UpdateFromSummary(TemplateSummaryDto dto, bool updateVersion = false)
        {
            if (dto == null) return;
            // Reflects over TemplateSummaryDto, so only Name and TemplateType are copied here;
            // base entity fields go through UpdateEntityDtoBase with updateVersion passed on.
            var typeInfo = typeof(TemplateSummaryDto);
            var props = typeInfo.GetTypeInfo().DeclaredProperties;
            foreach (var prop in props)
            {
                if (!prop.CanWrite || !prop.CanRead)
                {
                    continue;
                }
                var val = prop.GetValue(dto);
                {
                    prop.SetValue(this, val);
                }
            }

            this.UpdateEntityDtoBase(dto, updateVersion);
        }

        public void UpdateFromDetail(TemplateDetailDto dto, bool updateVersion = false)
        {
            if (dto == null) return;
            var typeInfo = typeof(TemplateDetailDto);
            var props = typeInfo.GetTypeInfo().DeclaredProperties;
            foreach (var prop in props)
            {
                // To avoid circular references here, lets just ignore the complex properties.
                if (prop.IsNonStringEnumerable())
                {
                    continue;
                }

                if (prop.CanWrite && prop.CanRead)
                {
                    var val = prop.GetValue(dto);
                    prop.SetValue(this, val);
                }
            }

            // Both lists must be non-null, since the merge calls LINQ on each; entries added by
            // the merge take this object's Id as TemplateDetailDtoId, read before
            // UpdateFromSummary runs.
            TemplateExtendedPropertyList = TemplateExtendedPropertyList.UpdateTemplateExtendedProperties(dto.TemplateExtendedPropertyList, this);

            UpdateFromSummary(dto, updateVersion);
        }
        
    }
}
