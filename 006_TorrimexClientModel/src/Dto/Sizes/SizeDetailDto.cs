/*
 * Extends the size summary; its copy constructor copies the summary part through the base
 * constructor, then copies each readable and writable property this class itself declares,
 * stopping after the base work when the source is null.
 */
using System.Reflection;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Dto.Sizes
{
    public class SizeDetailDto : SizeSummaryDto
    {
        public SizeDetailDto()
        {
        }

        public SizeDetailDto(SizeDetailDto dto) : base(dto)
        {
            if (dto == null) return;

            var properties = typeof(SizeDetailDto).GetTypeInfo().DeclaredProperties;
            foreach (var p in properties)
            {
                if (p.CanWrite && p.CanRead)
                {
                    var value = p.GetValue(dto);
                    p.SetValue(this, value);
                }
            }
        }
    }
}
