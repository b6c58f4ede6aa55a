namespace Gs1EpcEncoder.Enum
{
	/// <summary>
	/// SSCC filter value
	/// </summary>
	public enum SsccFilter
	{
		/// <summary>
		/// All others<br/>
		/// </summary>
		AllOthers = 0,

		/// <summary>
		/// Reserved<br/>
		/// - interpreted as All others
		/// </summary>
		Reserved1 = 1,

		/// <summary>
		/// Full case for transport<br/>
		/// - displaying contained SGTIN
		/// </summary>
		FullCaseTransport = 2,

		/// <summary>
		/// Reserved<br/>
		/// - interpreted as All others
		/// </summary>
		Reserved3 = 3,

		/// <summary>
		/// Reserved<br/>
		/// - interpreted as All others
		/// </summary>
		Reserved4 = 4,

		/// <summary>
		/// Reserved<br/>
		/// - interpreted as All others
		/// </summary>
		Reserved5 = 5,

		/// <summary>
		/// Unit load<br/>
		/// - displaying contained SGTIN
		/// </summary>
		UnitLoad = 6,

		/// <summary>
		/// Reserved<br/>
		/// - interpreted as All others
		/// </summary>
		Reserved7 = 7
	}
}
