/*
 * Request body for editing a department by Id; Managers carries manager ids and starts as an empty
 * list.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Departments
{
	public class UpdateDepartmentDto
	{
		public Guid Id { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public virtual IList<Guid> Managers { get; set; }

		public UpdateDepartmentDto()
		{
			Managers = new List<Guid>();
		}
	}
}
