/*
 * Holds a size's name and external reference on top of EntityDtoBase and copies them between
 * instances by reflection. The copy constructor and UpdateFromSummary copy each readable and
 * writable property this class declares; UpdateFromSummary then passes the source and
 * updateVersion to UpdateEntityDtoBase. UpdateFromDetail first copies properties declared on the
 * detail type, skipping those IsNonStringEnumerable flags, then calls UpdateFromSummary for the
 * rest.
 */
using System.Reflection;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Dto.Sizes
{
    public class SizeSummaryDto : EntityDtoBase
    {
        public string Name { get; set; }
        public string ExternalRef { get; set; }

        public SizeSummaryDto()
        {
        }

        public SizeSummaryDto(SizeSummaryDto dto) : base(dto)
        {
            // A null source stops here after the base constructor has run, so only its work
            // applies.
            if (dto == null) return;

            var properties = typeof(SizeSummaryDto).GetTypeInfo().DeclaredProperties;
            foreach (var p in properties)
            {
                if (p.CanWrite && p.CanRead)
                {
                    var value = p.GetValue(dto);
                    p.SetValue(this, value);
                }
            }
        }

        public void UpdateFromSummary(SizeSummaryDto dto, bool updateVersion = false)
        {
            if (dto == null) return;

            // DeclaredProperties lists only Name and ExternalRef, not inherited members; those are
            // handed to UpdateEntityDtoBase below.
            var properties = typeof(SizeSummaryDto).GetTypeInfo().DeclaredProperties;
            foreach (var p in properties)
            {
                if (p.CanWrite && p.CanRead)
                {
                    var value = p.GetValue(dto);
                    p.SetValue(this, value);
                }
            }

            this.UpdateEntityDtoBase(dto, updateVersion);
        }

        public void UpdateFromDetail(SizeDetailDto dto, bool updateVersion = false)
        {
            if (dto == null) return;

            var properties = typeof(SizeDetailDto).GetTypeInfo().DeclaredProperties;
            foreach (var p in properties)
            {
                if (p.IsNonStringEnumerable())
                {
                    continue;
                }

                if (p.CanWrite && p.CanRead)
                {
                    var value = p.GetValue(dto);
                    p.SetValue(this, value);
                }
            }

            UpdateFromSummary(dto, updateVersion);
        }
    }
}
