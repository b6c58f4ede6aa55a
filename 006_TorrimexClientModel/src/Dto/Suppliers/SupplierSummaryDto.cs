/*
 * Supplier summary that can be cloned or refreshed from another summary or detail by reflection.
 * Each copy step walks only the properties declared on one class and copies those that have both a
 * getter and a setter. UpdateFromDetail handles the detail class's own properties first and then
 * runs UpdateFromSummary, which copies the name, reference, contact, address and lead-time fields
 * and finishes by calling UpdateEntityDtoBase with the updateVersion flag.
 */
using Melvetor.Squid.Lite.Extensions;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Suppliers
{
    public class SupplierSummaryDto : EntityDtoBase
    {
        public SupplierSummaryDto() { }

        /// <summary>
        /// base(dto) runs first, then this class's seven fields are copied; with a null source the
        /// method stops after the base constructor.
        /// </summary>
        public SupplierSummaryDto(SupplierSummaryDto dto) : base(dto)
        {
            if (dto == null) return;
            var properties = typeof(SupplierSummaryDto).GetTypeInfo().DeclaredProperties;
            foreach (var prop in properties)
            {
                if (prop.CanWrite && prop.CanRead)
                    prop.SetValue(this, prop.GetValue(dto));
            }
        }

        public string Name { get; set; }
        public string ExternalRef { get; set; }
        public string ContactName { get; set; }
        public string ContactNumber { get; set; }
        public string ContactEmail { get; set; }
        public string StreetAddress { get; set; }
        public int? DefaultLeadTimeDays { get; set; }

        public void UpdateFromSummary(SupplierSummaryDto dto, bool updateVersion = false)
        {
            if (dto == null) return;
            var properties = typeof(SupplierSummaryDto).GetTypeInfo().DeclaredProperties;
            foreach (var prop in properties)
            {
                if (prop.CanWrite && prop.CanRead)
                    prop.SetValue(this, prop.GetValue(dto));
            }

            this.UpdateEntityDtoBase(dto, updateVersion);
        }

        public void UpdateFromDetail(SupplierDetailDto dto, bool updateVersion = false)
        {
            if (dto == null) return;
            var properties = typeof(SupplierDetailDto).GetTypeInfo().DeclaredProperties;
            foreach (var prop in properties)
            {
                // Properties for which IsNonStringEnumerable returns true are skipped; the rest
                // are copied only if they are both readable and writable.
                if (prop.IsNonStringEnumerable())
                    continue;
                else if (prop.CanWrite && prop.CanRead)
                    prop.SetValue(this, prop.GetValue(dto));
            }

            // Summary-level fields are copied last, after the detail-only ones, and updateVersion
            // is passed on through this call.
            UpdateFromSummary(dto, updateVersion);
        }
    }
}
