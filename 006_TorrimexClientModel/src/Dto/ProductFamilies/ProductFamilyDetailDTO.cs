/*
 * Adds a member count to the product family summary. The copy constructor lets the base copy the
 * summary and entity fields first, then copies the properties declared on this type.
 */
using System.Reflection;

namespace Torrimex.Client.Model.Dto.ProductFamilies
{
    public class ProductFamilyDetailDto : ProductFamilySummaryDto
    {
        /// <inheritdoc />
        public ProductFamilyDetailDto()
        {
            
        }

        /// <inheritdoc />
        public ProductFamilyDetailDto(ProductFamilyDetailDto dto):base(dto)
        {
            if (dto == null) return;
            var currentType = typeof(ProductFamilyDetailDto);
            // DeclaredProperties leaves out inherited ones, so this loop copies only MemberCount.
            var currentProperties =currentType.GetTypeInfo().DeclaredProperties;

            foreach (var prop in currentProperties)
            {
                if (prop.CanWrite && prop.CanRead)
                {
                    var val =  prop.GetValue(dto); //copy the property value over
                    prop.SetValue(this,val);
                }
            }
        }
        
        public int MemberCount { get; set; }
    }
}
