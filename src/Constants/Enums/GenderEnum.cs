/*
 * Gender options numbered by position: Man is 0 and NotDisclose is 4.
 */
namespace velvivan.Constants.Enums
{
	public enum GenderEnum
	{
		Man,
		Woman,
		Other,
		NonBinary,
		NotDisclose
	}
}
