/*
 * Extends the style summary with a copy constructor that chains to the summary copy constructor
 * before copying its own members.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Styles
{
    public class StyleDetailDto : StyleSummaryDto
    {
        public StyleDetailDto() { }

        public StyleDetailDto(StyleDetailDto dto) : base(dto)
        {
            if (dto == null) return;
            // DeclaredProperties excludes inherited members, which the base constructor has
            // already handled.
            var properties = typeof(StyleDetailDto).GetTypeInfo().DeclaredProperties;
            foreach (var prop in properties)
            {
                if (prop.CanWrite && prop.CanRead)
                    prop.SetValue(this, prop.GetValue(dto));
            }
        }
    }
}
