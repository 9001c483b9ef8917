/*
 * Gets an FCM token string, and triggers a notification to a topic with a title and body.
 */
using System.Threading.Tasks;

namespace velvivan.Libraries.Services.Firebase
{
	public interface IPushNotificationService
	{
		Task<string> GetFcmTokenAsync();
		Task TriggerNotificationViaTopicAsync(string topic, string title, string body);
	}
}
