/*
 * Write form of one service record item, built empty or from a ServiceRecordItemDetailDto, with a
 * nullable Id and ItemId and with extended properties in a list that starts empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class UpdateServiceRecordItemDto    
    {
        /// <summary>
        /// Id and ItemId are nullable, so an entry may be sent without either of them.
        /// </summary>
        public Guid? Id { get; set; }
        
        public Guid? ItemId { get; set; }
        
        public string TagNumber { get; set; }
        
        public string Notes { get; set; }
        
        public string Attribute1 { get; set; }
        
        public string Attribute2 { get; set; }
        
        public string Attribute3 { get; set; }

        public List<GenericWriteExtendedPropertyDto> ExtendedProperties { get; set; } = new List<GenericWriteExtendedPropertyDto>();

        public UpdateServiceRecordItemDto()
        {
            
        }

        public UpdateServiceRecordItemDto(ServiceRecordItemDetailDto dto)
        {
            Id = dto.Id;
            ItemId = dto.ItemId;
            TagNumber = dto.TagNumber;
            Notes = dto.Notes;
            Attribute1 = dto.Attribute1;
            Attribute2 = dto.Attribute2;
            Attribute3 = dto.Attribute3;

            // Copies only ExtendedPropertyId, Value and OrderNo of each entry into new objects in
            // a new list; a null ExtendedProperties on the source throws ArgumentNullException
            // from Select.
            ExtendedProperties = dto.ExtendedProperties.Select(p => new GenericWriteExtendedPropertyDto
            {
                ExtendedPropertyId = p.ExtendedPropertyId,
                Value = p.Value,
                OrderNo = p.OrderNo
            }).ToList();
        }
    }
}
