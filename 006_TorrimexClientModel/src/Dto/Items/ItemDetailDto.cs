using System;
using System.Collections.Generic;
using Melvetor.Squid.Lite.Extensions;
using Torrimex.Client.Model.Conversion;
using System.Reflection;
using Torrimex.Client.Model.Dto.Tags;

namespace Torrimex.Client.Model.Dto.Items
{
    /// <summary>
    /// An item with its description, extended property values, tags and media.
    /// </summary>
    public class ItemDetailDto : ItemSummaryDto
    {
        /// <summary>
        /// The record an offline sync keeps for this entity type; the sync finds it by name.
        /// </summary>
        public static Model.Sync.RepoSyncRecord ConfigureRepoSyncRecord(string entityName) =>
            new Model.Sync.RepoSyncRecord { Id = System.Guid.NewGuid(), EntityName = entityName };

        public ItemDetailDto()
        {
            SetDefaults();
        }

        /// <summary>
        /// Copies the summary fields; when the source is itself a detail, its lists are shared
        /// rather than copied.
        /// </summary>
        public ItemDetailDto(ItemSummaryDto dto) : base(dto)
        {
            SetDefaults();
            if (!(dto is ItemDetailDto detail))
                return;

            foreach (var property in typeof(ItemDetailDto).GetTypeInfo().DeclaredProperties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    property.SetValue(this, property.GetValue(detail));
                }
            }
        }

        /// <summary>
        /// Starts the extended property, tag and media lists empty.
        /// </summary>
        protected void SetDefaults()
        {
            ItemExtendedPropertyList = new List<ReadItemExtendedPropertyDto>();
            ItemTagList = new List<TagDetailDto>();
            Media = new List<ReadItemMediaDto>();
        }

        /// <summary>
        /// Copies the summary fields and the entity base; the version number is copied only when
        /// asked for.
        /// </summary>
        public void UpdateFromSummary(ItemSummaryDto dto, bool updateVersion = false)
        {
            if (dto == null)
                return;

            foreach (var property in typeof(ItemSummaryDto).GetTypeInfo().DeclaredProperties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    property.SetValue(this, property.GetValue(dto));
                }
            }

            this.UpdateEntityDtoBase(dto, updateVersion);
        }

        /// <summary>
        /// Copies the plain fields, merges the lists so each entry records its change, then
        /// applies the summary fields.
        /// </summary>
        public void UpdateFromDetail(ItemDetailDto dto, bool updateVersion = false)
        {
            if (dto == null)
                return;

            foreach (var property in typeof(ItemDetailDto).GetTypeInfo().DeclaredProperties)
            {
                if (!property.IsNonStringEnumerable() && property.CanWrite && property.CanRead)
                {
                    property.SetValue(this, property.GetValue(dto));
                }
            }

            ItemExtendedPropertyList.UpdateItemExtendedProperties(dto.ItemExtendedPropertyList, this);
            ItemTagList.UpdateTagList(dto.ItemTagList, this);
            Media.UpdateMedia(dto.Media, this);
            UpdateFromSummary(dto, updateVersion);
        }

        public string Description { get; set; }
        public Guid? TemplateId { get; set; }
        public string TemplateName { get; set; }
        public IList<ReadItemExtendedPropertyDto> ItemExtendedPropertyList { get; set; }
        public IList<TagDetailDto> ItemTagList { get; set; }
        public IList<ReadItemMediaDto> Media { get; set; }
    }
}
