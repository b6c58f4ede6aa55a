/*
 * Department detail plus its person summaries, with People starting as an empty list.
 */
using System.Collections.Generic;
using Torrimex.Client.Model.Dto.Persons;

namespace Torrimex.Client.Model.Dto.Departments
{
	public class DepartmentPeopleDetailDto : DepartmentDetailDto
	{
		public virtual List<PersonSummaryDto> People { get; set; }

		public DepartmentPeopleDetailDto()
		{
			People = new List<PersonSummaryDto>();
		}
	}
}
