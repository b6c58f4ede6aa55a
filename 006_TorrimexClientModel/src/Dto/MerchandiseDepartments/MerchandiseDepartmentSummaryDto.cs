/*
 * Holds a merchandise department's name and code on top of EntityDtoBase and copies them between
 * instances by reflection. The copy constructor and UpdateFromSummary walk the properties declared
 * on this class and copy each readable and writable one, and UpdateFromSummary then passes the
 * base part to UpdateEntityDtoBase. UpdateFromDetail copies detail-level members first and then
 * calls UpdateFromSummary, so a detail update finishes with the summary and base fields.
 */
using System.Reflection;
using Torrimex.Client.Model.Conversion;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Dto.MerchandiseDepartments
{
    public class MerchandiseDepartmentSummaryDto : EntityDtoBase
    {
        public MerchandiseDepartmentSummaryDto() { }

        public MerchandiseDepartmentSummaryDto(MerchandiseDepartmentSummaryDto dto) : base(dto)
        {
            if (dto is null) return;

            var attributes = typeof(MerchandiseDepartmentSummaryDto).GetTypeInfo().DeclaredProperties;

            foreach (var property in attributes)
                if (property.CanWrite && property.CanRead)
                    property.SetValue(this, property.GetValue(dto));
        }

        public string Name { get; set; }
        public string Code { get; set; }

        /// <summary>
        /// A null dto returns at once, leaving every field, base fields included, unchanged, and
        /// UpdateEntityDtoBase is not called.
        /// </summary>
        public void UpdateFromSummary(MerchandiseDepartmentSummaryDto dto, bool updateVersion = false)
        {
            if (dto is null) return;

            var attributes = typeof(MerchandiseDepartmentSummaryDto).GetTypeInfo().DeclaredProperties;

            foreach (var property in attributes)
                if (property.CanWrite && property.CanRead)
                    property.SetValue(this, property.GetValue(dto));

            // updateVersion is passed through as given and defaults to false.
            this.UpdateEntityDtoBase(dto as EntityDtoBase, updateVersion);
        }

        public void UpdateFromDetail(MerchandiseDepartmentDetailDto dto, bool updateVersion = false)
        {
            if (dto is null) return;

            var attributes = typeof(MerchandiseDepartmentDetailDto).GetTypeInfo().DeclaredProperties;

            foreach (var property in attributes)
                if (!property.IsNonStringEnumerable() && property.CanWrite && property.CanRead)
                    property.SetValue(this, property.GetValue(dto));

            UpdateFromSummary(dto, updateVersion);
        }
    }
}
