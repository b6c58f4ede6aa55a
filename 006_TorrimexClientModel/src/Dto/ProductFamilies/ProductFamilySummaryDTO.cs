/*
 * Holds a product family's name, external reference and description on top of the shared entity
 * base. The copy constructor and both update methods use reflection over one type's declared
 * properties, so each level copies only its own fields. Inherited fields come from the base
 * constructor or from UpdateEntityDtoBase. UpdateFromDetail copies the detail-only fields and then
 * calls UpdateFromSummary, which copies the summary fields and then the base fields.
 */
using System.Linq;
using System.Reflection;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Dto.ProductFamilies
{
    public class ProductFamilySummaryDto : EntityDtoBase
    {
        /// <inheritdoc />
        public ProductFamilySummaryDto()
        {
          
        }
        
        
        /// <inheritdoc />
        public ProductFamilySummaryDto(ProductFamilySummaryDto dto):base(dto)
        {
            if (dto == null) return;
            var currentType = typeof(ProductFamilySummaryDto);
            // The declared read/write properties here are Name, ExternalRef and Description. The
            // base fields were already copied by base(dto).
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

        public string Name { get; set; }
        
        
        public string ExternalRef { get; set; }
        
        public string Description { get; set; }
        
        /// <summary>
        /// Copies all properties from the given dto onto this one
        /// </summary>
        public void UpdateFromSummary(ProductFamilySummaryDto dto, bool updateVersion = false)
        {
            if (dto == null) return;
            var currentType = typeof(ProductFamilySummaryDto);
            var currentProperties = currentType.GetTypeInfo().DeclaredProperties;


            foreach (var prop in currentProperties)
            {
                if (prop.CanWrite && prop.CanRead)
                {
                    var val = prop.GetValue(dto); //copy the property value over
                    prop.SetValue(this, val);
                }
            }
            // Base fields are updated last, with updateVersion passed through to
            // UpdateEntityDtoBase.
            this.UpdateEntityDtoBase(dto, updateVersion);
        }

        /// <summary>
        /// Copies all properties from the given dto onto this one
        /// </summary>
        public void UpdateFromDetail(ProductFamilyDetailDto dto, bool updateVersion = false)
        {
            if (dto == null) return;
            var currentType = typeof(ProductFamilyDetailDto);
            var currentProperties = currentType.GetTypeInfo().DeclaredProperties;

            foreach (var prop in currentProperties)
            {
                // Detail fields such as MemberCount are copied only when this instance is itself a
                // ProductFamilyDetailDto. A plain summary target can't take a property declared on
                // the detail type through SetValue. Properties that IsNonStringEnumerable flags
                // are also skipped.
                if (prop.IsNonStringEnumerable() || !(this is ProductFamilyDetailDto)) continue;
                if (prop.CanWrite && prop.CanRead)
                {
                    var val = prop.GetValue(dto); //copy the property value over
                    prop.SetValue(this, val);
                }
            }
            // A ProductFamilyDetailDto is also a summary, so this call copies Name, ExternalRef
            // and Description and then the base fields.
            this.UpdateFromSummary(dto, updateVersion);
        }
    }
}
