/*
 * Notification states: New is 0 and is the default, then Execute is 1 and Expired is 2.
 */
namespace velvivan.Constants.Enums
{
	public enum NotificationStatesEnum
	{
		New = 0,
		Execute,
		Expired
	}
}
