/*
 * Describes a user for integration: identity, name parts, template, places, department, tags and
 * extended properties. The display name is derived from the name parts.
 */
using System;
using System.Collections.Generic;

namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos {
    public class UserIntegrationDto  {
       
        public Guid Id { get; set; }
        public string GivenName { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string Username { get; set; }
        /// <summary>
        /// The space is added only when Surname is non-empty, so "Ann" and "Lee" give "Ann Lee",
        /// and "Ann" with a null Surname gives "Ann".
        /// </summary>
        public string FullName { get => GivenName + (!string.IsNullOrEmpty(Surname) ? " " + Surname : ""); }
        
        public Guid TemplateId { get; set; }

        public string TemplateName { get; set; }

        public PlaceIntegrationDto Place { get; set; }
        public PlaceIntegrationDto AssignedPlace { get; set; }
        public DepartmentIntegrationDto Department { get; set; }
        public IList<TagIntegrationDto> TagList { get; set; }
        public IList<IntegrationExtendedProperty> ExtendedPropertyList { get; set; }

        /// <summary>
        /// Both lists start empty, so callers can add tags or properties without checking for null.
        /// </summary>
        public UserIntegrationDto() {
            TagList = new List<TagIntegrationDto>();
            ExtendedPropertyList = new List<IntegrationExtendedProperty>();
        }

    }
}
