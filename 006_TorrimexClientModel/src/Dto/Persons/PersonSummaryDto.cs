/*
 * Summarizes one person on top of EntityDtoBase: names, email, template, tag, current and assigned
 * place, department, time zone and media fields. A copy constructor clones a given summary
 * property by property.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto.Tags;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Persons
{
    public class PersonSummaryDto : EntityDtoBase
    {
        public PersonSummaryDto()
        {

        }

        public PersonSummaryDto(PersonSummaryDto dto) : base(dto)
        {
            if (dto == null)
                return;

            // Copies only the properties declared on PersonSummaryDto that have both a getter and
            // a setter. Name is computed and has no setter, so it is skipped and then rebuilt from
            // the copied names. Inherited fields come through base(dto).
            var properties = typeof(PersonSummaryDto).GetTypeInfo().DeclaredProperties;

            foreach (var property in properties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    var value = property.GetValue(dto);

                    property.SetValue(this, value);
                }
            }
        }

        /// <summary>
        /// Joins the names with one space. For example, GivenName "X" with a null Surname gives "X
        /// " with a trailing space.
        /// </summary>
        public string Name => $"{GivenName} {Surname}";
        public string GivenName { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public Guid TemplateId { get; set; }
        public string TemplateName { get; set; }
        public string TagNumber { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TagType? TagType { get; set; }
        public Guid? PlaceId { get; set; }
        public string PlaceName { get; set; }
        public Guid? AssignedPlaceId { get; set; }
        public string AssignedPlaceName { get; set; }
        public Guid? DepartmentId { get; set; }
        public string DepartmentName { get; set; }
        public string TimeZone { get; set; }
        public string Thumbnail { get; set; }
        public string MediaFriendlyName { get; set; }
    }
}
