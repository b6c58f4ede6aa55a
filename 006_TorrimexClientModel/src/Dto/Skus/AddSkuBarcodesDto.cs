/*
 * Request to add barcode numbers to one SKU. The number list starts empty, and each constructor
 * sets only SkuId.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Skus
{
    public class AddSkuBarcodesDto
    {
        public Guid SkuId { get; set; }

        public List<string> BarcodeNumbers { get; set; } = new List<string>();

        public AddSkuBarcodesDto()
        {

        }

        public AddSkuBarcodesDto(Guid skuId)
        {
            SkuId = skuId;
        }

        /// <summary>
        /// Takes the id from the summary, so a null summary throws NullReferenceException.
        /// </summary>
        public AddSkuBarcodesDto(SkuSummaryDto dto) : this(dto.Id)
        {
            
        }
    }
}
