/*
 * Detail view of a brand, with a copy constructor layered on the one in BrandSummaryDto.
 */
using Melvetor.Squid.Lite.Extensions;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Brands
{
    public class BrandDetailDto : BrandSummaryDto
    {
        public BrandDetailDto() { }

        /// <summary>
        /// The base constructor copies the summary fields; this loop then copies any readable,
        /// writable property declared directly on BrandDetailDto.
        /// </summary>
        public BrandDetailDto(BrandDetailDto dto) : base(dto)
        {
            if (dto == null) return;

            var destProps = typeof(BrandDetailDto).GetTypeInfo().DeclaredProperties;
            foreach (var prop in destProps)
            {
                if (prop.CanWrite && prop.CanRead)
                {
                    prop.SetValue(this, prop.GetValue(dto));
                }
            }
        }
    }
}
