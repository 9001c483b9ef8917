/*
 * Lists modal notifications with an optional reload, deletes one by id and reports success, and
 * invalidates the cache.
 */
using Prism.Mvvm;

namespace velvivan.Models.Notification
{
	public interface IUserModalNotificationSources
    {
        Task<IEnumerable<UserModalNotificationModel>> Get(bool reload = false);
        Task<bool> Delete(int id);
        void InvalidateCache();
    }
}
