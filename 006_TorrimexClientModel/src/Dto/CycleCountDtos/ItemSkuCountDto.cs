/*
 * Pairs a sku summary with a count of items. The constructor copies each readable, writable
 * property declared directly on SkuSummaryDto, then sets ItemCount. A null source leaves every
 * value at its default, ItemCount included.
 */
using Torrimex.Client.Model.Dto.Skus;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.CycleCountDtos
{
	public class ItemSkuCountDto : SkuSummaryDto
	{
		public ItemSkuCountDto(SkuSummaryDto skuSummaryDto, int count)
		{
			if (skuSummaryDto == null)
			{
				return;
			}

			var properties = typeof(SkuSummaryDto).GetTypeInfo().DeclaredProperties;

			foreach (var prop in properties)
			{
                if (prop.CanWrite && prop.CanRead)
				{
					var value = prop.GetValue(skuSummaryDto);
					prop.SetValue(this, value);
				}
			}

            ItemCount = count;
        }
        public int ItemCount { get; set; }
    }
}
