/*
 * Detail form of a merchandise department with an empty and a copy constructor, declaring no
 * properties of its own.
 */
using System.Reflection;

namespace Torrimex.Client.Model.Dto.MerchandiseDepartments
{
    public class MerchandiseDepartmentDetailDto : MerchandiseDepartmentSummaryDto
    {
        public MerchandiseDepartmentDetailDto() { }

        public MerchandiseDepartmentDetailDto(MerchandiseDepartmentDetailDto dto) : base(dto)
        {
            if (dto is null) return;
            
            // DeclaredProperties returns only members declared on this class itself; the inherited
            // Name and Code are copied by base(dto).
            var attributes = typeof(MerchandiseDepartmentDetailDto).GetTypeInfo().DeclaredProperties;

            foreach (var property in attributes)
                if (property.CanWrite && property.CanRead)
                    property.SetValue(this, property.GetValue(dto));
        }
    }
}
