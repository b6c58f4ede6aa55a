/*
 * Person record for integration messages, with template, current and assigned places, department,
 * tags and extended properties.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class PersonIntegrationDto
    {
        public Guid Id { get; set; }
        public string GivenName { get; set; }
        public string? Surname { get; set; }

        /// <summary>
        /// Computed on each read and serialized with the rest. A surname is added after a space
        /// only when it is non-empty: GivenName "A" gives "A" with a null or empty Surname, and "A
        /// B" with Surname "B".
        /// </summary>
        public string FullName => GivenName + (!string.IsNullOrEmpty(Surname) ? " " + Surname : "");
        public string? Email { get; set; }
        public Guid TemplateId { get; set; }
        public string TemplateName { get; set; } = null!;
        public PlaceIntegrationDto Place { get; set; }
        public PlaceIntegrationDto AssignedPlace { get; set; }
        public DepartmentIntegrationDto Department { get; set; }
        public IList<TagIntegrationDto> TagList { get; set; }
        public IList<IntegrationExtendedProperty> ExtendedPropertyList { get; set; }

        /// <summary>
        /// Both lists start empty; places and department stay null until set.
        /// </summary>
        public PersonIntegrationDto()
        {
            TagList = new List<TagIntegrationDto>();
            ExtendedPropertyList = new List<IntegrationExtendedProperty>();
        }
    }
}
