/*
 * Request body for editing a service master, built empty or from a ServiceMasterDetailDto,
 * converting read-form extended properties into write form.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Dto.ServiceMasters
{
    public class UpdateServiceMasterDto
    {
        public Guid Id { get; set; }

        public string ServiceCode { get; set; }

        public string Description { get; set; }

        public Guid ServiceTypeId { get; set; }

        public Guid? ItemId { get; set; }

        public Guid? SkuId { get; set; }

        public IList<GenericWriteExtendedPropertyDto> ExtendedProperties { get; set; } = new List<GenericWriteExtendedPropertyDto>();

        public UpdateServiceMasterDto()
        {
        }

        public UpdateServiceMasterDto(ServiceMasterDetailDto dto)
        {
            Id = dto.Id;
            Description = dto.Description;
            ServiceCode = dto.ServiceCode;
            ServiceTypeId = dto.ServiceTypeId;
            ItemId = dto.ItemId;
            SkuId = dto.SkuId;
            // Builds new GenericWriteExtendedPropertyDto objects holding only ExtendedPropertyId,
            // Value and OrderNo, kept in the detail's order in a fresh list, so later edits here
            // leave the detail's list alone; a null dto or a null ExtendedProperties throws.
            ExtendedProperties = dto.ExtendedProperties.Select(p => new GenericWriteExtendedPropertyDto
            {
                ExtendedPropertyId = p.ExtendedPropertyId,
                Value = p.Value,
                OrderNo = p.OrderNo
            }

            ).ToList();
        }
    }
}
