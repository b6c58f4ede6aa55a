/*
 * Person read model filled from a PersonSummaryDto by name-matched reflection copying, and
 * refreshed from another CPersonSummaryDto through UpdateFromSummary. Both paths act only on
 * properties declared directly on the types involved, leaving base-entity data to base(dto) and
 * UpdateEntityDtoBase respectively.
 */
using Torrimex.Client.Model.Dto.Persons;
using System;
using System.Linq;
using System.Reflection;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Dto.Collections
{
    public class CPersonSummaryDto : EntityDtoBase
    {
        public CPersonSummaryDto() { }

        public CPersonSummaryDto(PersonSummaryDto dto) : base(dto)
        {
            if (dto == null) return;

            //Write to the This object the values of the Summary fields
            var sourceProps = typeof(PersonSummaryDto).GetTypeInfo().DeclaredProperties;
            var destProps = typeof(CPersonSummaryDto).GetTypeInfo().DeclaredProperties;

            foreach (var property in sourceProps)
            {
                // Example: a GivenName property on PersonSummaryDto would be copied into GivenName
                // here, while a property that exists only on the source is skipped.
                var newProp = destProps.FirstOrDefault(b => b.Name == property.Name);
                if (newProp != null && newProp.CanWrite && property.CanRead)
                {
                    var value = property.GetValue(dto);
                    newProp.SetValue(this, value);
                }
            }
        }



        /// <summary>
        /// Returns straight away on a null dto; otherwise copies all readable, writable properties
        /// declared here, then passes updateVersion, true by default, to UpdateEntityDtoBase.
        /// </summary>
        public void UpdateFromSummary(CPersonSummaryDto dto, bool updateVersion = true)
        {
            if (dto == null)
                return;

            //Populate SummaryDto
            var sourceProps = typeof(CPersonSummaryDto).GetTypeInfo().DeclaredProperties;
            foreach (var p in sourceProps)
            {
                if (p.CanWrite && p.CanRead)
                {
                    p.SetValue(this, p.GetValue(dto));
                }
            }


            this.UpdateEntityDtoBase(dto, updateVersion);
        }

        public Guid TemplateId { get; set; }
        public string TemplateName { get; set; }
        /// <summary>
        /// TagNumber is stored alongside a nullable TagType, so a tag number can be present without
        /// a type.
        /// </summary>
        public string TagNumber { get; set; }

        //Serialized as a string
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TagType? TagType { get; set; }

        public string GivenName { get; set; }

        public string Surname { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// PlaceId and PlaceName may both be null.
        /// </summary>
        public Guid? PlaceId { get; set; }
        public string PlaceName { get; set; }

    }
}
