using System;

namespace Torrimex.Client.Model.Dto.CycleCountDtos
{
	/// <summary>
	/// Contains information about an individual Item identified by a cycle count.
	/// </summary>
	public class CycleCountItemSummaryDto
	{
		/// <summary>
		/// Id of the item in the system.
		/// </summary>
		public Guid ItemId { get; set; }

		/// <summary>
		/// Name of the item in the system.
		/// </summary>
		public string ItemName { get; set; }

		/// <summary>
		/// System id of the sku that is associated with the <b><see cref="ItemId"/></b>.
		/// </summary>
		public Guid SkuId { get; set; }

		/// <summary>
		/// The name of the Sku, defined by the user when the Sku is created. 
		/// </summary>
		public string SkuName { get; set; }

		/// <summary>
		/// The system defined Sku number
		/// </summary>
		public string SkuNumber { get; set; }

		/// <summary>
		/// The barcode number defined by the user, typically the same as the Sku Number. The barcode number is used
		/// for samples/batches of assets, reducing the need for each asset to have a unique EPC/RFID tag.
		/// </summary>
		public string SkuBarcodeNumber { get; set; }

		/// <summary>
		/// The RFID tag id of the item.
		/// </summary>
		public Guid TagId { get; set; }

		/// <summary>
		/// The EPC number of the item.
		/// </summary>
		public string TagNumber { get; set; }
	}
}
