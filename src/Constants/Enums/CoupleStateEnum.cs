/*
 * Relationship kinds numbered by position, from Stable at 0 to Other at 4.
 */
namespace velvivan.Constants.Enums
{
	public enum CoupleStateEnum
	{
		Stable,
		Dating,
		Friendly,
		Family,
		Other
	}
}
