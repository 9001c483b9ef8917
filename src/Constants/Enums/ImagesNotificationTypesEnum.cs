/*
 * Notification image kinds with explicit codes 0 to 6. None is 0, which is also the enum's default
 * value.
 */
namespace velvivan.Constants.Enums
{
	public enum ImagesNotificationTypesEnum
	{
		None = 0,
		Avatar = 1,
		CoupleAvatar = 2,
		Category = 3,
		Color = 4,
		CategoryColor = 5,
		Custom = 6
	}
}
