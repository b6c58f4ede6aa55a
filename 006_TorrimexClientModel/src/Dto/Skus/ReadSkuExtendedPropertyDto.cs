using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Skus
{
    /// <summary>
    /// A SKU's extended property value read back with its definition and options.
    /// </summary>
    public class ReadSkuExtendedPropertyDto : WriteSkuExtendedPropertyDto
    {
        public ReadSkuExtendedPropertyDto()
        {
            EpOptions = new List<EpOptionsDto>();
        }

        public string ExtendedPropertyName { get; set; }
        public bool ExtendedPropertyIsRequired { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TemplateDataTypes? ExtendedPropertyDataType { get; set; }

        public IList<EpOptionsDto> EpOptions { get; set; }
        public string Grouping { get; set; }
        public int OrderNo { get; set; }

        /// <summary>
        /// Local key of the owning SKU; not serialised.
        /// </summary>
        [JsonIgnore]
        public Guid? SkuDetailDtoId { get; set; }
    }
}
