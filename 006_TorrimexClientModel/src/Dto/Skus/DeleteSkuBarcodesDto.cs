/*
 * Request naming barcode ids to delete from one SKU. The id list starts empty, and each
 * constructor sets only SkuId.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Skus
{
    public class DeleteSkuBarcodesDto
    {
        public Guid SkuId { get; set; }

        public List<Guid> SkuBarcodeIds { get; set; } = new List<Guid>();

        public DeleteSkuBarcodesDto()
        {
        }

        public DeleteSkuBarcodesDto(Guid id)
        {
            SkuId = id;
        }

        /// <summary>
        /// Reads Id from the summary, so a null summary throws.
        /// </summary>
        public DeleteSkuBarcodesDto(SkuSummaryDto dto) : this(dto.Id)
        {
            
        }
    }
}
