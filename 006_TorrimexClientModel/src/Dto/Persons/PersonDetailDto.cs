using System.Collections.Generic;
using Melvetor.Squid.Lite.Extensions;
using Torrimex.Client.Model.Conversion;
using System.Reflection;
using Torrimex.Client.Model.Dto.Tags;

namespace Torrimex.Client.Model.Dto.Persons
{
    /// <summary>
    /// A person with extended property values, tags and media.
    /// </summary>
    public class PersonDetailDto : PersonSummaryDto
    {
        /// <summary>
        /// The record an offline sync keeps for this entity type; the sync finds it by name.
        /// </summary>
        public static Model.Sync.RepoSyncRecord ConfigureRepoSyncRecord(string entityName) =>
            new Model.Sync.RepoSyncRecord { Id = System.Guid.NewGuid(), EntityName = entityName };

        public PersonDetailDto()
        {
            PersonExtendedPropertyList = new List<ReadEntityExtendedPropertyDto>();
            PersonTagList = new List<TagDetailDto>();
            Media = new List<ReadMediaDto>();
        }

        public PersonDetailDto(PersonDetailDto dto) : base(dto)
        {
            if (dto == null)
                return;

            foreach (var property in typeof(PersonDetailDto).GetTypeInfo().DeclaredProperties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    property.SetValue(this, property.GetValue(dto));
                }
            }
        }

        /// <summary>
        /// Copies the summary fields and the entity base; the version number is copied only when
        /// asked for.
        /// </summary>
        public void UpdateFromSummary(PersonSummaryDto dto, bool updateVersion = false)
        {
            if (dto == null)
                return;

            foreach (var property in typeof(PersonSummaryDto).GetTypeInfo().DeclaredProperties)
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
        public void UpdateFromDetail(PersonDetailDto dto, bool updateVersion = false)
        {
            if (dto == null)
                return;

            foreach (var property in typeof(PersonDetailDto).GetTypeInfo().DeclaredProperties)
            {
                if (!property.IsNonStringEnumerable() && property.CanWrite && property.CanRead)
                {
                    property.SetValue(this, property.GetValue(dto));
                }
            }

            PersonExtendedPropertyList.UpdateExtendedProperties(dto.PersonExtendedPropertyList, this);
            PersonTagList.UpdateTagList(dto.PersonTagList, this);
            Media.UpdateMedia(dto.Media, this);
            UpdateFromSummary(dto, updateVersion);
        }

        public IList<ReadEntityExtendedPropertyDto> PersonExtendedPropertyList { get; set; }
        public IList<TagDetailDto> PersonTagList { get; set; }
        public IList<ReadMediaDto> Media { get; set; }
    }
}
