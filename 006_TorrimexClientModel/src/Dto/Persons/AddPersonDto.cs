/*
 * Carries what is needed to create a person from a template: names, email, assigned place,
 * optional department and time zone, tags, and one extended property value per template property.
 * The template constructor fills all of this in one call, which suits callers that need a
 * ready-made person.
 */
using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Dto.Tags;
using Torrimex.Client.Model.Dto.Templates;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Utilities;

namespace Torrimex.Client.Model.Dto.Persons
{
    /// <summary>
    /// Request to create a person of a template, with an optional first tag.
    /// </summary>
    public class AddPersonDto
    {
        /// <summary>
        /// Both lists start empty, so the other constructor and callers can add to them at once.
        /// </summary>
        public AddPersonDto()
        {
            PersonTagList = new List<WriteTagDto>();
            PersonExtendedPropertyList = new List<WriteEntityExtendedPropertyDto>();
        }

        /// <summary>
        /// Adds one value per template extended property, random when asked for and empty
        /// otherwise. A blank tag number adds no tag.
        /// </summary>
        public AddPersonDto(TemplateDetailDto template, string name = "", string surname = "", string email = "",
            string tagNumber = "", TagType tagType = TagType.PassiveRfid, Guid? assignedPlaceId = null,
            bool populateRandomExtPropValues = false) : this()
        {
            // The template is used straight away, so a null template throws here.
            TemplateId = template.Id;
            GivenName = name;
            Surname = surname;
            Email = email;
            AssignedPlaceId = assignedPlaceId;

            // Only null or empty numbers are left out; a number of spaces still adds a tag.
            if (!string.IsNullOrEmpty(tagNumber))
            {
                PersonTagList.Add(new WriteTagDto { TagNumber = tagNumber, TagType = tagType });
            }

            // A template with a null property list adds no values.
            foreach (var extProp in template.TemplateExtendedPropertyList ?? new List<TemplateExtendedPropertyDto>())
            {
                // ExtendedPropertyDataType.Value is read only when random values are asked for, so
                // a property with no data type passes when populateRandomExtPropValues is false
                // and throws when it is true.
                PersonExtendedPropertyList.Add(new WriteEntityExtendedPropertyDto
                {
                    ExtendedPropertyId = extProp.ExtendedPropertyId,
                    Value = populateRandomExtPropValues
                        ? TorrimexHelpers.GetRandomExtPropValue(extProp.ExtendedPropertyDataType.Value, extProp.EpOptions)
                        : string.Empty
                });
            }
        }

        public string GivenName { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public Guid TemplateId { get; set; }
        public Guid? AssignedPlaceId { get; set; }
        public Guid? DepartmentId { get; set; }
        public string TimeZone { get; set; }
        public IList<WriteTagDto> PersonTagList { get; set; }
        public IList<WriteEntityExtendedPropertyDto> PersonExtendedPropertyList { get; set; }
    }
}
