/*
 * Turns an extended-property value read from a SKU into the write form used for items, copying
 * only the property id and its value.
 */
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Skus;

namespace Torrimex.Client.Model.Conversion
{
    public static class ExtendedPropertyConversions
    {
        public static WriteItemExtendedPropertyDto ToWriteItem(this ReadSkuExtendedPropertyDto readSkuDto)
        {
            return new WriteItemExtendedPropertyDto
            {
                ExtendedPropertyId = readSkuDto.ExtendedPropertyId,
                Value = readSkuDto.Value
            };
        }
    }
}
