/*
 * Loads one user map's details from a REST endpoint through the base cache, with one cache entry
 * per map id, and reorders the map's user activities to follow its steps. Get serializes callers
 * on a semaphore because the shared id field decides both the key and the URL that FetchData
 * requests. Any failure is logged and becomes an empty model, not an exception.
 */
#nullable disable
using Microsoft.AppCenter.Crashes;
using RestSharp;
using System.Net.Http.Headers;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;
using velvivan.Models.Activities;
using static velvivan.Libraries.Network.RestUtils;

namespace velvivan.Models.UserMaps
{
    public class UserMapCacheController : CacheItemController<UserMapsModel>, IUserMapSource
    {
        private int _userMapId = 0;
        private readonly SemaphoreSlim _userMapLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Map id 42 gives the key "UserMapCacheController42".
        /// </summary>
        protected override string Key => "UserMapCacheController" + _userMapId;

        public UserMapCacheController()
            : base(900)
        {
            // This runs after the base constructor, so 60 is the value left in the field.
            cacheExpirationTimeInSeconds = 60; // 1 minutes
        }

        protected override UserMapsModel FetchData()
        {
            try
            {
                var client = RestApi.CreateClient();
                // Uses whichever id Get stored last, while Get still holds the lock.
                return RestUtils.GetItem<UserMapsModel>(client, string.Format(UrlConstants.MAPS_DETAIL, _userMapId));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                LocalEnv.Instance.Log.Error("Error in UserMapsModel", null);
                return new UserMapsModel();
            }
        }

        protected override void UpdateData(Dictionary<string, object> model)
        {
        }

        public async Task<UserMapsModel> Get(int userMapId, bool reload = false)
        {
            try
            {
                // The cache key is built from this field, so it must be set before Invalidate or
                // GetData. Calls share the field, so they run one at a time until the data is read.
                UserMapsModel result;
                await _userMapLock.WaitAsync();
                try
                {
                    _userMapId = userMapId;
                    if (reload)
                    {
                        Invalidate();
                    }

                    // The lock stays held across this await, so another call cannot change the id
                    // during the fetch.
                    result = await Task.Run(() => GetData());
                }
                finally
                {
                    _userMapLock.Release();
                }

                var steps = result.Map?.Steps;
                var userActivities = result.UserActivities;

                if (steps == null || userActivities == null)
                {
                    return result;
                }

                var stepTopics = new List<UserActivity.UserActivityModel>();

                foreach (var step in steps.Where(step => step.StepTopics != null))
                {
                    if (step.StepTopics != null)
                    {
                        // Topics [3,5] then [7] with activities for 7 and 3 give [act3, default,
                        // act7]: step order, gaps where Find matches nothing.
                        stepTopics.AddRange(step.StepTopics.Select(stepTopics => userActivities.Find(x => x.StepTopic == stepTopics.Id)));
                    }
                }

                // Activities whose StepTopic matches no step topic are dropped.
                result.UserActivities = stepTopics.ToList();

                return result;
            }
            catch (RestUtils.BadRequestException ex)
            {
                LocalEnv.Instance.Log.Error("BadRequestException in UserMapCacheController.GetDetail: " + ex.Message, null);
                return new UserMapsModel();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                LocalEnv.Instance.Log.Error("Exception in UserMapCacheController.GetDetail: " + ex.Message, null);
                return new UserMapsModel();
            }
        }

        /// <summary>
        /// Clears the entry for the id most recently passed to Get.
        /// </summary>
        public void InvalidateCache()
        {
            Invalidate();
        }
    }
}
