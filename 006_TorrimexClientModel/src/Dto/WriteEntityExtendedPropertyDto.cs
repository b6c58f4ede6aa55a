/*
 * Extended property write shapes: a plain id and value pair, and a generic form that also carries
 * an order number and can be built from a property definition or from its read form.
 */
using Torrimex.Client.Model.Model;
using System;
using Torrimex.Client.Model.Dto.ExtendedProperties;

namespace Torrimex.Client.Model.Dto {
    public class WriteEntityExtendedPropertyDto : ReferenceEntityTrackingBase {
        public Guid ExtendedPropertyId { get; set; }
        public string Value { get; set; }
    }

    public class GenericWriteExtendedPropertyDto : ReferenceEntityTrackingBase
    {
        public Guid ExtendedPropertyId { get; set; }
        public string Value { get; set; }
        public int OrderNo { get; set; }

        public GenericWriteExtendedPropertyDto()
        {
            
        }

        /// <summary>
        /// Sets only the property id; Value stays null and OrderNo stays zero.
        /// </summary>
        public GenericWriteExtendedPropertyDto( ExtendedPropertyDetailDto dto ) {
            ExtendedPropertyId = dto.Id;
        }

        /// <summary>
        /// Keeps the id, value and order number but drops the read-only name, data type and
        /// options.
        /// </summary>
        public GenericWriteExtendedPropertyDto( GenericReadExtendedPropertyDto dto ) {
            ExtendedPropertyId = dto.ExtendedPropertyId;
            Value = dto.Value;
            OrderNo = dto.OrderNo;
        }
    }
}
