/*
 * Updates, deletes and marks as read a single in-app notification through REST, with the base
 * CacheItemController holding the fetched item. The notification meant is carried in the shared Id
 * property, which Key, FetchData and UpdateData all read, so each public method sets Id before
 * handing work to the base class. ChangeStatus and Read build a small patch body, then set Id and
 * call UpdateDataAndInvalidateCache under _idLock on a pool thread. Delete sends a DELETE and then
 * invalidates. Failures are logged and swallowed, so callers never see an exception.
 */
using Microsoft.AppCenter.Crashes;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Models.Notification
{
    public class UserInAppNotificationCacheController : CacheItemController<UserInAppNotification>,
        IUserInAppNotificationSources
    {
        public UserInAppNotificationCacheController() : base(900)
        {
        }

        /// <summary>
        /// Current notification id. One instance serves many ids, so each call overwrites this
        /// value.
        /// </summary>
        private int Id { get; set; }

        /// <summary>
        /// Held across the set-Id-then-update step so that two concurrent updates cannot swap ids
        /// between setting Id and the base class reading Key or calling UpdateData.
        /// </summary>
        private readonly object _idLock = new object();

        /// <summary>
        /// Per-notification key: with Id 42 it is "UserInAppNotificationCacheController42".
        /// </summary>
        protected override string Key => $"UserInAppNotificationCacheController{Id.ToString()}";

        protected override UserInAppNotification? FetchData()
        {
            return RestUtils.GetItem<UserInAppNotification>(
                RestApi.CreateClient(UrlConstants.API_URL),
                string.Format(UrlConstants.USER_IN_APP_NOTIFICATION, Id));
        }

        /// <summary>
        /// Sends the model as a PATCH to the notification named by Id. The value returned by Patch
        /// is not used.
        /// </summary>
        protected override void UpdateData(Dictionary<string, object> model)
        {
            RestUtils.Patch<UserInAppNotification>(
                RestApi.CreateClient(),
                string.Format(UrlConstants.USER_IN_APP_NOTIFICATION, Id),
                model);
        }

        public async Task ChangeStatus(int id, NotificationStatesEnum state)
        {
            try
            {
                // Id is set with the lock held, right before UpdateDataAndInvalidateCache, since
                // both the patch URL and the invalidated key read it.
                var data = new Dictionary<string, object>()
                {
                    { "state", state }
                };

                await Task.Run(() =>
                {
                    lock (_idLock)
                    {
                        Id = id;
                        UpdateDataAndInvalidateCache(data);
                    }
                });
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in UserInAppNotificationCacheController ChangeStatus: {e.Message}");
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Exception in UserInAppNotificationCacheController ChangeStatus: {e.Message}");
            }
        }

        /// <summary>
        /// The DELETE URL is built from the id argument, while the Invalidate after it works
        /// through Key, which reads the Id set just above.
        /// </summary>
        public async Task Delete(int id)
        {
            try
            {
                Id = id;
                await RestUtils.DeleteAsync(
                    RestApi.CreateClient(),
                    string.Format(UrlConstants.USER_IN_APP_NOTIFICATION, id));
                Invalidate();
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in UserInAppNotificationCacheController Delete: {e.Message}");
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Exception in UserInAppNotificationCacheController Delete: {e.Message}");
            }
        }

        public async Task Read(int id)
        {
            try
            {
                // Patches the "new" flag to false, taking the same locked path that ChangeStatus
                // takes with its "state" field.
                var data = new Dictionary<string, object>()
                {
                    { "new", false}
                };
                await Task.Run(() =>
                {
                    lock (_idLock)
                    {
                        Id = id;
                        UpdateDataAndInvalidateCache(data);
                    }
                });
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in UserInAppNotificationCacheController Read: {e.Message}");
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Exception in UserInAppNotificationCacheController Read: {e.Message}");
            }
        }
    }
}
