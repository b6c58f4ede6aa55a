/*
 * Describes a customer for lists and lookups, with the same string fields as the create request
 * plus the shared entity fields from EntityDtoBase.
 */
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Customers
{
    /// <summary>
    /// A customer's code, company and contact details.
    /// </summary>
    public class CustomerSummaryDto : EntityDtoBase
    {
        public CustomerSummaryDto()
        {
        }

        public CustomerSummaryDto(CustomerSummaryDto dto) : base(dto)
        {
            if (dto == null)
                return;

            // DeclaredProperties lists only properties declared on this class, so inherited ones
            // are left to the base constructor; each read-write property is assigned straight from
            // the source.
            foreach (var property in typeof(CustomerSummaryDto).GetTypeInfo().DeclaredProperties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    property.SetValue(this, property.GetValue(dto));
                }
            }
        }

        public string Code { get; set; }
        public string Company { get; set; }
        public string ContactName { get; set; }
        public string ContactNumber { get; set; }
        public string ContactEmail { get; set; }
        public string StreetAddress { get; set; }
        public string Notes { get; set; }
    }
}
