/*
 * Carries one integer adjustment for a SKU at a place, with the place named by nullable id or code
 * and the SKU by nullable id, number or barcode.
 */
using System;

namespace Torrimex.Client.Model.Dto.Places
{
  public class AdjustPlaceSkuCurrentCountDto
  {
    public Guid? PlaceId { get; set; }

    public string PlaceCode { get; set; }

    public Guid? SkuId { get; set; }

    public string SkuNumber { get; set; }

    public string BarcodeNumber { get; set; }

    public int Adjustment { get; set; }
  }

}
