/*
 * Detail view of a category whose copy constructor extends the one in CategorySummaryDto.
 */
using Melvetor.Squid.Lite.Extensions;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Categories
{
    public class CategoryDetailDto : CategorySummaryDto
    {
        public CategoryDetailDto() { }

        /// <summary>
        /// base(dto) copies the summary fields first; the loop adds readable, writable properties
        /// declared directly on CategoryDetailDto.
        /// </summary>
        public CategoryDetailDto(CategoryDetailDto dto) : base(dto)
        {
            if (dto == null) return;

            var destProps = typeof(CategoryDetailDto).GetTypeInfo().DeclaredProperties;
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
