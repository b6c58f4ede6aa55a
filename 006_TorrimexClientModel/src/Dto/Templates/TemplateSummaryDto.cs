/*
 * Summary template model with a name and optional TemplateType; its copy constructor runs the base
 * copy first, then reflects over properties declared on this class, so it copies Name and
 * TemplateType only.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Templates
{
    public class TemplateSummaryDto : EntityDtoBase
    {
        public TemplateSummaryDto() : base()
        {
        }

        public TemplateSummaryDto(TemplateSummaryDto dto) : base(dto)
        {
            // The null check follows base(dto), so the base constructor sees a null dto before
            // this return.
            if (dto == null) return;
            var typeInfo = typeof(TemplateSummaryDto);
            var props = typeInfo.GetTypeInfo().DeclaredProperties;
            foreach (var prop in props)
            {

                if (!prop.CanWrite || !prop.CanRead)
                {
                    continue;
                }
                var val = prop.GetValue(dto);
                {
                    prop.SetValue(this, val);
                }
            }
        }
        public string Name { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TemplateFor? TemplateType { get; set; }
    }
}
