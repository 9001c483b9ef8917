namespace velvivan.Constants.Enums
{
	/// <summary>
	/// Category Type Enum
	/// </summary>
	public enum CategoryTypeEnum
	{
		/// <summary>
		/// Numbering starts at 1, so 0 is not a valid category type.
		/// </summary>
		Map = 1,
		Premium = 2,
		Roulette = 3,
		Card = 4
	}
}
