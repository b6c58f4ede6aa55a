/*
 * Request body for creating a department; Managers holds manager ids and starts as an empty list.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Departments
{
	public class AddDepartmentDto
	{
		public string Name { get; set; }

		public string Description { get; set; }

		public virtual IList<Guid> Managers { get; set; }

		public AddDepartmentDto()
		{
			Managers = new List<Guid>();
		}
	}
}
