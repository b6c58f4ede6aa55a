using System;

namespace Gs1EpcEncoder.Enum
{
	/// <summary>
	/// Numerical representation of GTIN values check digits of (some) valid and invalid forms based on protocol version.
	/// </summary>
	[Flags]
	public enum GtinType
	{
		// Results

		/// <summary>
		/// Invalid
		/// </summary>
		InvalidCheckDigit = -2,

		/// <summary>
		/// Unknown
		/// </summary>
		Unknown = -1,

		/// <summary>
		/// None
		/// </summary>
		None = 0,

		// Valid forms

		/// <summary>
		/// GTIN-8 check digit value
		/// </summary>
		GTIN_8 = 1,

		/// <summary>
		/// GTIN-12, aka UPC
		/// </summary>
		GTIN_12 = 2,

		/// <summary>
		/// GTIN-13, aka EAN
		/// </summary>
		GTIN_13 = 4,

		/// <summary>
		/// GTIN-14
		/// </summary>
		GTIN_14 = 8
	}
}
