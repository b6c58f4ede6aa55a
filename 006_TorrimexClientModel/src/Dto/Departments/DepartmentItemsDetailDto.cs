/*
 * Department detail plus its item summaries, with Items starting as an empty list.
 */
using Torrimex.Client.Model.Dto.Items;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Departments
{
	public class DepartmentItemsDetailDto : DepartmentDetailDto
	{
		public virtual List<ItemSummaryDto> Items { get; set; }

		public DepartmentItemsDetailDto()
		{
			Items = new List<ItemSummaryDto>();
		}
	}
}
