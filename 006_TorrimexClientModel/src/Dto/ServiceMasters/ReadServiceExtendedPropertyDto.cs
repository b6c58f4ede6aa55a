/*
 * Read-side extended property of a service: the property id, name and data type, its value as a
 * string, an ordering number, and an option list that starts empty.
 */
using Torrimex.Client.Model.Dto.SharedDtos;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.ServiceMasters
{
    public class ReadServiceExtendedPropertyDto
    {
        public Guid ExtendedPropertyId { get; set; }

        public string Name { get; set; }

        public string DataType { get; set; }

        public string Value { get; set; }

        public int OrderNo { get; set; }

        public IList<EpOptionsDto> EpOptions { get; set; } = new List<EpOptionsDto>();
    }
}
