namespace Gs1EpcEncoder.Enum
{
	/// <summary>
	/// GRAI filter value
	/// </summary>
	public enum GraiFilter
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
		/// Reserved<br/>
		/// - interpreted as All others
		/// </summary>
		Reserved2 = 2,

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
		/// Reserved<br/>
		/// - interpreted as All others
		/// </summary>
		Reserved6 = 6,

		/// <summary>
		/// Reserved<br/>
		/// - interpreted as All others
		/// </summary>
		Reserved7 = 7
	}
}
