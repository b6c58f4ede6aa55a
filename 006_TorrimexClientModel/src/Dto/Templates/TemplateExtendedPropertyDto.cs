using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Templates
{
    /// <summary>
    /// One extended property of a template: its definition, whether it is required, and where it
    /// is shown.
    /// </summary>
    public class TemplateExtendedPropertyDto : ReferenceEntityTrackingBase
    {
        public TemplateExtendedPropertyDto()
        {
            EpOptions = new List<EpOptionsDto>();
        }

        public override Guid Id { get; set; }
        public Guid ExtendedPropertyId { get; set; }
        public string ExtendedPropertyName { get; set; }
        public string ExtendedPropertyDescription { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TemplateDataTypes? ExtendedPropertyDataType { get; set; }

        public bool TemplateExtendedPropertyIsRequired { get; set; }
        public Guid TemplateId { get; set; }
        public string Grouping { get; set; }
        public int OrderNo { get; set; }
        public IList<EpOptionsDto> EpOptions { get; set; }

        /// <summary>
        /// Local key of the owning template; not serialised.
        /// </summary>
        [JsonIgnore]
        public Guid? TemplateDetailDtoId { get; set; }
    }
}
