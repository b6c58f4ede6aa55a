/*
 * Replaces a SKU's additional barcodes with a given list, each entry pairing an optional id with a
 * barcode number.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Dto.Skus
{
    public class UpdateSkuBarcodesDto
    {
        public Guid SkuId { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is never null unless a caller sets it.
        /// </summary>
        public List<UpdateSkuBarcodeDto> BarcodeNumbers { get; set; } = new List<UpdateSkuBarcodeDto>();

        public UpdateSkuBarcodesDto()
        {
        }

        public UpdateSkuBarcodesDto(Guid skuId)
        {
            this.SkuId = skuId;
        }

        public UpdateSkuBarcodesDto(SkuSummaryDto dto) : this(dto.Id)
        { }

        /// <summary>
        /// dto must be non-null, since dto.Id is read; the barcode list is filled only when
        /// AdditionalBarcodes holds at least one item, otherwise it stays empty.
        /// </summary>
        public UpdateSkuBarcodesDto(SkuDetailDto dto) : this(dto.Id)
        {
            if (dto.AdditionalBarcodes?.Any() == true)
            {
                BarcodeNumbers = dto.AdditionalBarcodes.Select(x => new UpdateSkuBarcodeDto(x.Id, x.BarcodeNumber))
                    .ToList();
            }
        }

    }

    public class UpdateSkuBarcodeDto
    {
        public Guid Id { get; set; }
        public string BarcodeNumber { get; set; }

        public UpdateSkuBarcodeDto()
        {
            
        }

        public UpdateSkuBarcodeDto(Guid id, string barcode)
        {
            this.Id = id;
            this.BarcodeNumber = barcode;
        }
        public UpdateSkuBarcodeDto(string barcode)
        {
            this.BarcodeNumber = barcode;
        }
    }
}
