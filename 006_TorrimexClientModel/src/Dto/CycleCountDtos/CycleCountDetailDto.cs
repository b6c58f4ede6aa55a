using System.Collections.Generic;
using Torrimex.Client.Model.Dto.Skus;

namespace Torrimex.Client.Model.Dto.CycleCountDtos
{
	/// <summary>
	/// Detailed version of <b><see cref="CycleCountSummaryDto"/></b>, including a list of skus in scope of the cycle count, and the 
	/// same information as <b><see cref="CycleCountResultDto"/></b>
	/// </summary>
	public class CycleCountDetailDto : CycleCountSummaryDto
	{
		/// <summary>
		/// A list of all the Skus defined as in scope when the cycle count was created.
		/// </summary>
		public List<SkuSummaryDto> SelectedSkus { get; set; }

		/// <summary>
		/// A list of all the Present (previously Existing) items identified by the cycle count.
		/// </summary>
		public List<CycleCountItemSummaryDto> PresentItems { get; set; }

		/// <summary>
		/// A list of all the Moved items identified by the cycle count.
		/// </summary>
		public List<CycleCountItemSummaryDto> MovedItems { get; set; }

		/// <summary>
		/// A list of all the Created items identified by the cycle count.
		/// </summary>
		public List<CycleCountItemSummaryDto> CreatedItems { get; set; }

		/// <summary>
		/// All four lists start empty, so a count with no results serialises as empty arrays rather
		/// than null. Present, moved and created items are kept as separate lists. The skus in
		/// scope are held apart from the items found.
		/// </summary>
		public CycleCountDetailDto()
		{
			PresentItems = new List<CycleCountItemSummaryDto>();
			MovedItems = new List<CycleCountItemSummaryDto>();
			CreatedItems = new List<CycleCountItemSummaryDto>();
			SelectedSkus = new List<SkuSummaryDto>();
		}
	}
}
