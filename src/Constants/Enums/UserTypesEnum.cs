/*
 * Audience kinds: All is 0 and is the default, then User, Couple and None.
 */
namespace velvivan.Constants.Enums
{
	public enum UserTypesEnum
	{
		All = 0,
		User,
		Couple,
		None
	}
}
