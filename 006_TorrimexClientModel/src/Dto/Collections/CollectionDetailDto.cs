/*
 * Read model of a collection that adds its extended property list to the summary and can refresh
 * itself in place from a newer summary or detail copy. Both update methods copy values by
 * reflection, limited to the properties declared on one type. UpdateFromDetail therefore handles
 * its own level, passes the property list to UpdateCollectionExtendedProperties, then falls
 * through to UpdateFromSummary, which ends in UpdateEntityDtoBase.
 */
using System.Collections.Generic;
using System.Reflection;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Dto.Collections
{
    public class CollectionDetailDto : CollectionSummaryDto
    {
        /// <summary>
        /// The record an offline sync keeps for this entity type; the sync finds it by name.
        /// </summary>
        public static Model.Sync.RepoSyncRecord ConfigureRepoSyncRecord(string entityName) =>
            new Model.Sync.RepoSyncRecord { Id = System.Guid.NewGuid(), EntityName = entityName };

        public IList<ReadCollectionExtendedPropertyDto> CollectionExtendedPropertyList { get; set; }

        public CollectionDetailDto()
        {
            CollectionExtendedPropertyList = new List<ReadCollectionExtendedPropertyDto>();
        }

        /// <summary>
        /// Declared new, so it runs only when called through a CollectionDetailDto reference; a
        /// call through a CollectionSummaryDto reference reaches the base version. A null dto
        /// leaves the object unchanged.
        /// </summary>
        public new void UpdateFromSummary(CollectionSummaryDto dto, bool updateVersion = false)
        {
            if (dto == null)
            {
                return;
            }

            var type = typeof(CollectionSummaryDto);
            var properties = type.GetTypeInfo().DeclaredProperties;

            foreach (var property in properties!)
            {
                if (property.CanWrite && property.CanRead)
                {
                    var value = property.GetValue(dto);
                    property.SetValue(this, value);
                }
            }

            this.UpdateEntityDtoBase(dto, updateVersion);
        }
        public void UpdateFromDetail(CollectionDetailDto dto, bool updateVersion = false)
        {
            if (dto == null)
            {
                return;
            }

            var type = typeof(CollectionDetailDto);
            var properties = type.GetTypeInfo().DeclaredProperties;

            foreach (var property in properties!)
            {
                // Properties that IsNonStringEnumerable flags are skipped, so this object keeps
                // its own list instance, and the incoming entries go to
                // UpdateCollectionExtendedProperties in the next step.
                if (!property.IsNonStringEnumerable() && property.CanWrite && property.CanRead)
                {
                    var value = property.GetValue(dto);
                    property.SetValue(this, value);
                }
            }

            CollectionExtendedPropertyList.UpdateCollectionExtendedProperties(dto.CollectionExtendedPropertyList);

            UpdateFromSummary(dto, updateVersion);
        }
    }
}
