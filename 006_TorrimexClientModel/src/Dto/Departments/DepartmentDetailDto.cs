/*
 * Adds a description and manager summaries to a department summary. Managers starts as an empty
 * list, so items can be added without a null check.
 */
using System.Collections.Generic;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto.Users;

namespace Torrimex.Client.Model.Dto.Departments
{
    public class DepartmentDetailDto : DepartmentSummaryDto
    {
        public string Description { get; set; }

        public virtual List<UserSummaryDto> Managers { get; set; }

		public DepartmentDetailDto()
		{
			Managers = new List<UserSummaryDto>();
		}
    }
}
