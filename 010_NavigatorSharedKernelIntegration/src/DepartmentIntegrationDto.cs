/*
 * Department record for integration messages, with its managers as person records.
 */
namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class DepartmentIntegrationDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string? Description { get; set; }

        public int LeftBower { get; set; }

        public int RightBower { get; set; }


        public virtual List<PersonIntegrationDto> Managers { get; set; }


        /// <summary>
        /// Managers starts as an empty list, so a new instance can take managers without a null
        /// check.
        /// </summary>
        public DepartmentIntegrationDto()
        {
            Managers = new List<PersonIntegrationDto>();
        }
    }
}
