/*
 * Couple kinds numbered by position, from Generic at 0 to Lesbian at 3.
 */
namespace velvivan.Constants.Enums
{
	public enum CoupleTypeEnum
	{
		Generic,
		Hetero,
		Gay,
		Lesbian
	}
}
