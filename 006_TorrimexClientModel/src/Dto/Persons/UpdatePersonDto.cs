/*
 * Request body for changing a person: its id, names, email, template, optional place and
 * department, time zone, and the extended property values to write.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Persons
{
    /// <summary>
    /// Request to change a person's fields and extended property values; tags move through
    /// UpdatePersonTagDto.
    /// </summary>
    public class UpdatePersonDto
    {
        public UpdatePersonDto()
        {
            // Starts empty so values can be added without a null check; the public setter can
            // still replace the list.
            PersonExtendedPropertyList = new List<WriteEntityExtendedPropertyDto>();
        }

        public Guid Id { get; set; }
        public string GivenName { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public Guid TemplateId { get; set; }
        /// <summary>
        /// Nullable, unlike TemplateId, so a request can leave the place unset.
        /// </summary>
        public Guid? AssignedPlaceId { get; set; }
        public Guid? DepartmentId { get; set; }
        public string TimeZone { get; set; }
        public IList<WriteEntityExtendedPropertyDto> PersonExtendedPropertyList { get; set; }
    }
}
