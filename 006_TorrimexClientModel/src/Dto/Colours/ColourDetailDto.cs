/*
 * Detail read model of a colour. The copy constructor lets the base copy the summary-level fields
 * first, then copies by reflection the readable, writable properties declared on ColourDetailDto
 * itself. A null source makes it stop after the base constructor.
 */
using System.Reflection;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Dto.Colours
{
    public class ColourDetailDto : ColourSummaryDto
    {
        public ColourDetailDto()
        {
        }

        public ColourDetailDto(ColourDetailDto dto) : base(dto)
        {
            if (dto == null)
            {
                return;
            }

            var properties = typeof(ColourDetailDto).GetTypeInfo().DeclaredProperties;
            foreach (var property in properties!)
            {
                if (property.CanWrite && property.CanRead)
                {
                    var value = property.GetValue(dto);
                    property.SetValue(this, value);
                }
            }
        }
    }
}
