namespace Gs1EpcEncoder.Enum
{
	/// <summary>
	/// SGTIN filter value
	/// </summary>
	public enum SgtinFilter
	{
		/// <summary>
		/// All others<br/>
		/// </summary>
		AllOthers = 0,

		/// <summary>
		/// Point-of-sale trade item.
		/// </summary>
		POS = 1,

		/// <summary>
		/// Full case for transport<br/>
		/// - displaying containing SSCC
		/// </summary>
		FullCaseTransport = 2,

		/// <summary>
		/// Reserved<br/>
		/// - interpreted as All others
		/// </summary>
		Reserved3 = 3,

		/// <summary>
		/// Inner pack trade item grouping for handling
		/// </summary>
		InnerPackTradeItem = 4,

		/// <summary>
		/// Reserved<br/>
		/// - interpreted as All others
		/// </summary>
		Reserved5 = 5,

		/// <summary>
		/// Unit load<br/>
		/// - displaying containing SSCC
		/// </summary>
		UnitLoad = 6,

		/// <summary>
		/// Unit inside trade item or component part of a product not intended for individual sale
		/// </summary>
		UnitInsideTradeItem = 7
	}
}
