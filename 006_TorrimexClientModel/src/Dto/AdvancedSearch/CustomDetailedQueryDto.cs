using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.AdvancedSearch
{
    /// <summary>
    /// A custom query DTO to define a nested query.
    /// </summary>
    public class CustomDetailedQueryDto
    {
        /// <summary>
        /// The logical condition.
        /// Should always be specified even if <see cref="Rules"/> is null.
        /// (You will however be unable to reconstitute the complete object from JSON when <see cref="LogicalCondition"/> isn't present and <see cref="Rules"/> is null.)
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public LogicalCondition LogicalCondition { get; set; }

        /// <summary>
        /// Nested queries.
        /// Will only be checked/used if specified.
        /// </summary>
        public IList<CustomDetailedQueryDto> Rules { get; set; }

        /// <summary>
        /// The database field/property you want to query.
        /// When null, this isn't a valid query.
        /// </summary>
        public string Property { get; set; }

        /// <summary>
        /// A (single) comparison detailing how you want the value(s) to be compared with <see cref="Property"/>.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ComparisonType Comparator { get; set; }

        /// <summary>
        /// A stringified value you want to compare with the property.
        /// Take note of the comparator and object type(?) if this isn't a string field in the DB.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// A second value to compare with the property.
        /// This is only used in <see cref="ComparisonType.Between"/>.
        /// </summary>
        public string Options { get; set; }

        /// <summary>
        /// Constructor sets default values for collections and other non-primitive properties.
        /// </summary>
        public CustomDetailedQueryDto()
        {
            // Rules starts empty rather than null, so a leaf condition serialises as an empty
            // list, and nested queries can be appended without a null check.
            Rules = new List<CustomDetailedQueryDto>();
        }
    }
}
