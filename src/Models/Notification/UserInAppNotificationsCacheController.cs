/*
 * Serves the list of the user's in-app notifications from a cache entry that the base
 * CacheItemController fills through FetchData. Get reads through GetData on a pool thread and
 * invalidates first only when reload is true. InvalidateCache lets other code call Invalidate
 * without also starting a read.
 */
using Microsoft.AppCenter.Crashes;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Models.Notification
{
    public class UserInAppNotificationsCacheController : CacheItemController<IEnumerable<UserInAppNotification>>,
        IUserInAppNotificationsSources
    {
        public UserInAppNotificationsCacheController() : base(900)
        {
        }

        protected override string Key => $"UserInAppNotificationsCacheController";

        protected override IEnumerable<UserInAppNotification>? FetchData()
        {
            return RestUtils.GetItems<UserInAppNotification>(
                RestApi.CreateClient(UrlConstants.API_URL),
                UrlConstants.USER_IN_APP_NOTIFICATIONS,
                1);
        }

        /// <summary>
        /// Left empty because this list is only ever read here; nothing is patched.
        /// </summary>
        protected override void UpdateData(Dictionary<string, object> model)
        {
        }

        /// <summary>
        /// On any caught failure this returns an empty list instead of null, so on that path
        /// callers can enumerate the result without a null check.
        /// </summary>
        public async Task<IEnumerable<UserInAppNotification>?> Get(bool reload = false)
        {
            try
            {
                if (reload)
                {
                    Invalidate();
                }

                return await Task.Run(GetData);
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in UserInAppNotificationsCacheController Get: {e.Message}");
                return new List<UserInAppNotification>();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Exception in UserInAppNotificationsCacheController Get: {e.Message}");
                return new List<UserInAppNotification>();
            }
        }

        public void InvalidateCache()
        {
            Invalidate();
        }
    }
}
