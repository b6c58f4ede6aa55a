/*
 * Summary of an extended property template field, with its data type, template kind and options.
 * The copy constructor first passes the source to the base constructor. It then copies, by
 * reflection, each readable and writable property declared on this type.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Melvetor.Squid.Lite.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.ExtendedProperties
{
    public class ExtendedPropertySummaryDto : EntityDtoBase
    {
        public ExtendedPropertySummaryDto()
        {

        }

        public ExtendedPropertySummaryDto(ExtendedPropertySummaryDto dto)
            : base(dto)
        {
            // A null source returns after the base call, leaving these properties at their
            // defaults.
            if (dto == null)
            {
                return;
            }

            var properties = typeof(ExtendedPropertySummaryDto).GetTypeInfo().DeclaredProperties;

            foreach (var prop in properties)
            {

                if (prop.CanWrite && prop.CanRead)
                {

                    var value = prop.GetValue(dto);

                    // EpOptions is assigned by reference, so the copy and the source share one
                    // list.
                    prop.SetValue(this, value);

                }
            }
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsRequired { get; set; }


        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TemplateDataTypes? DataType { get; set; }


        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TemplateFor? TemplateType { get; set; }
        public Guid? ReferenceTemplateId { get; set; }
        public List<EpOptionsDto> EpOptions { get; set; }
    }
}
