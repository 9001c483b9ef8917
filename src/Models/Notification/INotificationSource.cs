/*
 * Sends a notification model asynchronously and reports success as a bool.
 */
namespace velvivan.Models.Notification
{
	public interface INotificationSource
	{
		Task<bool> SendNotificationAsync(NotificationModel notificationModel);
	}
}
