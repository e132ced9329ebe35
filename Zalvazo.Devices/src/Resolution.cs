namespace Zalvazo.Devices
{
	///<summary>
	///Number of bits resolution (informational)
	///</summary>
	public enum Resolution
	{
		/// <summary>
		/// Zero means no resolution; each other value equals its bit count, so casting to int gives
		/// bits.
		/// </summary>
		None = 0,
		Bits1 = 1,
		Bits2 = 2,
		Bits3 = 3,
		Bits4 = 4,
		Bits5 = 5,
		Bits6 = 6,
		Bits7 = 7,
		Bits8 = 8,
		Bits9 = 9,
		Bits10 = 10,
		Bits11 = 11,
		Bits12 = 12,
		Bits13 = 13,
		Bits14 = 14,
		Bits15 = 15,
		Bits16 = 16,
	}
}
