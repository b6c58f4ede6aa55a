/*
 * Extends the supplier summary with a copy constructor that chains to the summary copy
 * constructor, then copies any readable and writable properties this class declares itself.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Suppliers
{
    public class SupplierDetailDto : SupplierSummaryDto
    {
        public SupplierDetailDto() { }

        public SupplierDetailDto(SupplierDetailDto dto) : base(dto)
        {
            if (dto == null) return;
            var properties = typeof(SupplierDetailDto).GetTypeInfo().DeclaredProperties;
            foreach (var prop in properties)
            {
                if (prop.CanWrite && prop.CanRead)
                    prop.SetValue(this, prop.GetValue(dto));
            }
        }
    }
}
