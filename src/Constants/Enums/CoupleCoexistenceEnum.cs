namespace velvivan.Constants.Enums
{
	/// <summary>
	/// The couple's "couple_coexistence_type" as the server stores it (0 to 2).
	/// </summary>
	public enum CoupleCoexistenceEnum
	{
		Distance = 0,
		SameCity = 1,
		Coexistence = 2
	}
}
