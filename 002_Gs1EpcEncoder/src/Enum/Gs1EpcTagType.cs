namespace Gs1EpcEncoder.Enum
{
	/// <summary>
	/// Gs1 EPC tag type
	/// </summary>
	public enum Gs1EpcTagType
	{
		/// <summary>
		/// UNKNOWN
		/// </summary>
		UNKNOWN = -1,

		/// <summary>
		/// SGTIN-96
		/// </summary>
		SGTIN96 = 0,

		/// <summary>
		/// SGTIN-198
		/// </summary>
		SGTIN198 = 1,

		/// <summary>
		/// SSCC-96
		/// </summary>
		SSCC96 = 2,

		/// <summary>
		/// GRAI-96
		/// </summary>
		GRAI96 = 3,

		/// <summary>
		/// GRAI-170
		/// </summary>
		GRAI170 = 4
	}
}
