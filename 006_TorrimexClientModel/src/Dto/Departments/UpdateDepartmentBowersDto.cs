/*
 * Request body that sets a department's LeftBower and RightBower by Id.
 */
using System;

namespace Torrimex.Client.Model.Dto.Departments
{
	public class UpdateDepartmentBowersDto
	{
		public Guid Id { get; set; }

		public int LeftBower { get; set; }

		public int RightBower { get; set; }
	}
}
