/*
 * Extends the base SKU contract with an optional nested SkuDetailDto in InnerSku.
 */
using System.Reflection;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Internal;

namespace Torrimex.Client.Model.Dto.Skus
{
    public class SkuSummaryDto : BaseSkuDto
    {
        public SkuSummaryDto()
        {
        }

        public SkuSummaryDto(BaseSkuDto dto) : base(dto)
        {
        }

        /// <summary>
        /// Chosen over the BaseSkuDto overload when the argument's static type is SkuSummaryDto;
        /// after the base copy it copies properties declared here, which include InnerSku, whereas
        /// the BaseSkuDto overload leaves InnerSku null.
        /// </summary>
        public SkuSummaryDto(SkuSummaryDto dto) : base(dto)
        {
            if (dto is null)
            {
                return;
            }

            var typeInfo = typeof(SkuSummaryDto);

            var currentInfo = typeInfo.GetTypeInfo();
            var newPropList = currentInfo.DeclaredProperties;

            foreach (var deletedProperty in newPropList)
            {
                if (deletedProperty.CanWrite && deletedProperty.CanRead)
                {
                    var value = deletedProperty.GetValue(dto);
                    deletedProperty.SetValue(this, value);
                }
            }
        }

        public SkuDetailDto InnerSku { get; set; }
    }
}
