/*
 * Read model of a category, copied by reflection instead of field-by-field assignments. The copy
 * constructor and UpdateFromSummary each copy every readable, writable property declared on
 * CategorySummaryDto from another instance; UpdateFromSummary then passes dto and updateVersion to
 * UpdateEntityDtoBase. UpdateFromDetail copies detail-level properties and then runs
 * UpdateFromSummary.
 */
using Melvetor.Squid.Lite.Extensions;
using System;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Categories
{
    public class CategorySummaryDto : EntityDtoBase
    {
        public CategorySummaryDto() { }

        public CategorySummaryDto(CategorySummaryDto dto) : base(dto)
        {
            // This check runs after base(dto), so it guards only the loop below.
            if (dto == null) return;

            var destProps = typeof(CategorySummaryDto).GetTypeInfo().DeclaredProperties;
            foreach (var prop in destProps)
            {
                if (prop.CanWrite && prop.CanRead)
                {
                    prop.SetValue(this, prop.GetValue(dto));
                }
            }
        }

        public string Name { get; set; }
        public string ExternalRef { get; set; }
        public Guid? ParentCategoryId { get; set; }
        public string ParentCategoryName { get; set; }

        /// <summary>
        /// updateVersion defaults to false here, while the collection summary types default it to
        /// true.
        /// </summary>
        public void UpdateFromSummary(CategorySummaryDto dto, bool updateVersion = false)
        {
            if (dto == null)
                return;

            var destProps = typeof(CategorySummaryDto).GetTypeInfo().DeclaredProperties;
            foreach (var prop in destProps)
            {
                if (prop.CanWrite && prop.CanRead)
                {
                    prop.SetValue(this, prop.GetValue(dto));
                }
            }

            this.UpdateEntityDtoBase(dto, updateVersion);
        }

        public void UpdateFromDetail(CategoryDetailDto dto, bool updateVersion = false)
        {
            if (dto == null)
                return;

            // Reads the property list of CategoryDetailDto, skipping those for which
            // IsNonStringEnumerable returns true.
            var destProps = typeof(CategoryDetailDto).GetTypeInfo().DeclaredProperties;
            foreach (var prop in destProps)
            {
                if (prop.IsNonStringEnumerable())
                    continue;

                if (prop.CanWrite && prop.CanRead)
                {
                    prop.SetValue(this, prop.GetValue(dto));
                }
            }


            UpdateFromSummary(dto, updateVersion);
        }
    }
}
