/*
 * Request body that assigns people, by id, to the department with Id; People starts empty.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Departments
{
	public class UpdateDepartmentPeopleDto
	{
		public Guid Id { get; set; }

		public virtual IList<Guid> People { get; set; }

		public UpdateDepartmentPeopleDto()
		{
			People = new List<Guid>();
		}
	}
}
