/*
 * Lists avatar kinds numbered from 1: Generic is 1, Custom is 2, and 0 has no member.
 */
namespace velvivan.Constants.Enums
{
	public enum AvatarTypeEnum
	{
		Generic = 1,
		Custom
	}
}
