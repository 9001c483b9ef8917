/*
 * Lists in-app notifications with a reload flag that defaults to false, and invalidates cached
 * data. The name differs by one letter from IUserInAppNotificationSources, which acts on a single
 * notification by id.
 */
using Prism.Mvvm;
using velvivan.Constants.Enums;
using static velvivan.Libraries.Services.Firebase.RemoteConfigurationService;

namespace velvivan.Models.Notification
{
    public interface IUserInAppNotificationsSources
    {
        Task<IEnumerable<UserInAppNotification>> Get(bool reload = false);
        void InvalidateCache();
    }
}
