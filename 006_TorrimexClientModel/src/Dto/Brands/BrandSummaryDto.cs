/*
 * Read model of a brand whose copying is done by reflection. The copy constructor and
 * UpdateFromSummary assign each readable, writable property declared on BrandSummaryDto from
 * another instance, and UpdateFromSummary then passes dto and updateVersion to
 * UpdateEntityDtoBase. UpdateFromDetail copies detail-level properties first and finishes through
 * UpdateFromSummary.
 */
using Melvetor.Squid.Lite.Extensions;
using System;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Brands
{
    public class BrandSummaryDto : EntityDtoBase
    {
        public BrandSummaryDto() { }

        public BrandSummaryDto(BrandSummaryDto dto) : base(dto)
        {
            if (dto == null) return;

            // DeclaredProperties lists only properties declared on this exact type, so inherited
            // fields are left to base(dto).
            var destProps = typeof(BrandSummaryDto).GetTypeInfo().DeclaredProperties;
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
        public Guid? ParentBrandId { get; set; }
        public string ParentBrandName { get; set; }

        /// <summary>
        /// Does nothing for a null dto; updateVersion defaults to false and is passed through
        /// unchanged.
        /// </summary>
        public void UpdateFromSummary(BrandSummaryDto dto, bool updateVersion = false)
        {
            if (dto == null)
                return;

            var destProps = typeof(BrandSummaryDto).GetTypeInfo().DeclaredProperties;
            foreach (var prop in destProps)
            {
                if (prop.CanWrite && prop.CanRead)
                {
                    prop.SetValue(this, prop.GetValue(dto));
                }
            }

            this.UpdateEntityDtoBase(dto, updateVersion);
        }

        public void UpdateFromDetail(BrandDetailDto dto, bool updateVersion = false)
        {
            if (dto == null)
                return;

            var destProps = typeof(BrandDetailDto).GetTypeInfo().DeclaredProperties;
            foreach (var prop in destProps)
            {
                // Properties for which IsNonStringEnumerable returns true are not copied.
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
