/*
 * Describes one item to add to a service record: an optional item id, a tag number, notes, three
 * free attributes and an extended property list that starts empty.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class AddServiceRecordItemDto
    {
        public Guid? ItemId { get; set; }
        public string TagNumber { get; set; }
        public string Notes { get; set; }

        public string Attribute1 { get; set; }
        public string Attribute2 { get; set; }
        public string Attribute3 { get; set; }

        public List<GenericWriteExtendedPropertyDto> ExtendedProperties { get; set; } = new List<GenericWriteExtendedPropertyDto>();
    }
}
