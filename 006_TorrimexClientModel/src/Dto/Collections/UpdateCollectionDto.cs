/*
 * Update request for a collection, built from a CollectionDetailDto through either the constructor
 * or FromCollectionDetail. Both copy Id, Name and Description and rebuild the extended property
 * list as fresh entries holding each id and value; the constructor also runs CopyProperties first.
 */
using Melvetor.Squid.Lite.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Dto.Collections
{
    public class UpdateCollectionDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public IList<WriteEntityExtendedPropertyDto> CollectionExtendedPropertyList { get; set; }

        public UpdateCollectionDto()
        {
            CollectionExtendedPropertyList = new List<WriteEntityExtendedPropertyDto>();
        }
        public UpdateCollectionDto(CollectionDetailDto detail)
        {
            // Id, Description, Name and the list are set after CopyProperties, so these values
            // take precedence over anything it set.
            this.CopyProperties(detail);

            Id = detail.Id;
            Description = detail.Description;
            Name = detail.Name;
            // New WriteEntityExtendedPropertyDto objects in a new list mean edits here do not
            // reach the detail's items; a null source list makes Select throw.
            CollectionExtendedPropertyList = detail.CollectionExtendedPropertyList.Select(p => new WriteEntityExtendedPropertyDto
            {
                ExtendedPropertyId = p.ExtendedPropertyId,
                Value = p.Value
            }).ToList(); 
        }

        public static UpdateCollectionDto FromCollectionDetail(CollectionDetailDto detail)
        {
            return new UpdateCollectionDto
            {
                Description = detail.Description,
                CollectionExtendedPropertyList = detail.CollectionExtendedPropertyList.Select(p => new WriteEntityExtendedPropertyDto
                {
                    ExtendedPropertyId = p.ExtendedPropertyId,
                    Value = p.Value
                }).ToList(),
                Id = detail.Id,
                Name = detail.Name
            };
        }
    }
}
