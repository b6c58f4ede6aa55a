/*
 * Adds people and item summaries to the department detail. Both lists start empty, and Managers is
 * already set by the base constructor, which runs first.
 */
using System.Collections.Generic;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Persons;

namespace Torrimex.Client.Model.Dto.Departments
{
    public class DepartmentFullDetailDto : DepartmentDetailDto
    {
        public virtual List<PersonSummaryDto> People { get; set; }

        public virtual List<ItemSummaryDto> Items { get; set; }

		public DepartmentFullDetailDto()
		{
			People = new List<PersonSummaryDto>();
			Items = new List<ItemSummaryDto>();
		}
	}
}
