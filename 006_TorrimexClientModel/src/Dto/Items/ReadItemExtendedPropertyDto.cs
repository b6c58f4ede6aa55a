/*
 * Adds the display and template data of an extended property to the write DTO's id and value. It
 * also overrides equality so that two instances count as equal whenever their ExtendedPropertyId
 * matches, regardless of Value, Id or DbState.
 */
using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Items
{
    public class ReadItemExtendedPropertyDto : WriteItemExtendedPropertyDto
    {
        public string Name { get; set; }
        public bool IsRequired { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TemplateDataTypes? DataType { get; set; }

        public bool IsSkuLevelProperty { get; set; }

        public IList<EpOptionsDto> EpOptions { get; set; }

        public string Grouping { get; set; }

        public int OrderNo { get; set; }

        /// <summary>
        /// JsonIgnore keeps this id out of serialized JSON; the extension method sets it on newly
        /// added entries.
        /// </summary>
        [JsonIgnore]
        public Guid? ItemDetailDtoId { get; set; }
        /// <summary>
        /// Because equality ignores every other field, list Contains, IndexOf and Remove, as well
        /// as hash sets and Distinct, treat entries with the same ExtendedPropertyId as one.
        /// </summary>
        public override bool Equals(object obj)
        {
            var prop = obj as ReadItemExtendedPropertyDto;
            if (prop == null)
                return false;
            return prop.ExtendedPropertyId == ExtendedPropertyId;
        }
        public override int GetHashCode()
        {
            return ExtendedPropertyId.GetHashCode();
        }
    }

}
