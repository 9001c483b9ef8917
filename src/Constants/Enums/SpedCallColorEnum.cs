/*
 * Three colors numbered by position: Green 0, Orange 1, Red 2.
 */
namespace velvivan.Constants.Enums
{
	public enum SpedCallColorEnum
	{
		Green,
		Orange,
		Red
	}
}
