/*
 * Describes a collection search: a template by name or optional id, a LogicalOperator, and a list
 * of CollectionSearchProperty entries, each holding a comparator, the property to compare and a
 * string value.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Collections
{
    public class GetCollectionWithPropertyDto
    {
        //CollectionType
        public string TemplateName { get; set; }
        public Guid? TemplateId { get; set; }

        //SearchProperties
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public LogicalCondition LogicalOperator { get; set; }
        public List<CollectionSearchProperty> SearchProperties { get; set; }

        /// <summary>
        /// SearchProperties starts as an empty list, so callers can add entries without a null
        /// check.
        /// </summary>
        public GetCollectionWithPropertyDto()
        {
            SearchProperties = new List<CollectionSearchProperty>();
        }

    }

    public class CollectionSearchProperty
    {
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ComparisonType Comparator { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public GetCollectionByProperty Property { get; set; }
        public string Value { get; set; }
    }
}
