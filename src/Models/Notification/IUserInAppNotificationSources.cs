/*
 * Acts on a single notification by id: changes its state, deletes it, or marks it read.
 */
using Prism.Navigation;
using velvivan.Constants.Enums;

namespace velvivan.Models.Notification
{
	public interface IUserInAppNotificationSources
	{
		Task ChangeStatus(int id, NotificationStatesEnum state);
		Task Delete(int id);
		Task Read(int id);
	}
}
