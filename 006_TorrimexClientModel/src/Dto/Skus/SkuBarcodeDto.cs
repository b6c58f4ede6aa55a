/*
 * One barcode number, on top of the members inherited from ReferenceEntityTrackingBase.
 */
using Torrimex.Client.Model.Model;

namespace Torrimex.Client.Model.Dto.Skus
{
    public class SkuBarcodeDto : ReferenceEntityTrackingBase
    {
        public string BarcodeNumber { get; set; }

        public SkuBarcodeDto()
        {

        }
    }
}
