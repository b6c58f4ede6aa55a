/*
 * Style summary that can be cloned or refreshed from another summary or detail by reflection. Each
 * copy step walks only the properties declared on one class and copies those that have both a
 * getter and a setter. UpdateFromDetail handles the detail class's own properties first and then
 * runs UpdateFromSummary, which copies Name and ExternalRef and finishes by calling
 * UpdateEntityDtoBase with the updateVersion flag.
 */
using Melvetor.Squid.Lite.Extensions;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Styles
{
    public class StyleSummaryDto : EntityDtoBase
    {
        public StyleSummaryDto() { }

        /// <summary>
        /// base(dto) runs first, then Name and ExternalRef are copied; with a null source the
        /// method stops after the base constructor.
        /// </summary>
        public StyleSummaryDto(StyleSummaryDto dto) : base(dto)
        {
            if (dto == null) return;
            var properties = typeof(StyleSummaryDto).GetTypeInfo().DeclaredProperties;
            foreach (var prop in properties)
            {
                if (prop.CanWrite && prop.CanRead)
                    prop.SetValue(this, prop.GetValue(dto));
            }
        }

        public string Name { get; set; }
        public string ExternalRef { get; set; }

        public void UpdateFromSummary(StyleSummaryDto dto, bool updateVersion = false)
        {
            if (dto == null) return;
            var properties = typeof(StyleSummaryDto).GetTypeInfo().DeclaredProperties;
            foreach (var prop in properties)
            {
                if (prop.CanWrite && prop.CanRead)
                    prop.SetValue(this, prop.GetValue(dto));
            }

            this.UpdateEntityDtoBase(dto, updateVersion);
        }

        public void UpdateFromDetail(StyleDetailDto dto, bool updateVersion = false)
        {
            if (dto == null) return;
            var properties = typeof(StyleDetailDto).GetTypeInfo().DeclaredProperties;
            foreach (var prop in properties)
            {
                // Properties for which IsNonStringEnumerable returns true are skipped; the rest
                // are copied only if they are both readable and writable.
                if (prop.IsNonStringEnumerable())
                    continue;
                else if (prop.CanWrite && prop.CanRead)
                    prop.SetValue(this, prop.GetValue(dto));
            }

            UpdateFromSummary(dto, updateVersion);
        }
    }
}
