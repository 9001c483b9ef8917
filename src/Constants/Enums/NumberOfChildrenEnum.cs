namespace velvivan.Constants.Enums
{
	/// <summary>
	/// The couple's "number_of_children" as the server stores it (0 to 2).
	/// </summary>
	public enum NumberOfChildrenEnum
	{
		None = 0,
		OneOrTwo = 1,
		ThreeOrMore = 2
	}
}
