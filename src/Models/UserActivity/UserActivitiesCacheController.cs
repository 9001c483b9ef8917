/*
 * Caches the initial-quiz activity list of one user map, keyed by map id, and posts answers to
 * that quiz. Both public calls hold a one-slot semaphore while they set UserMapId and use it,
 * because Key and FetchData read that shared property. Without the semaphore, a concurrent call
 * could switch the map between setting it and reading it. A fetch error yields an empty list and a
 * post error yields false; both are logged, and errors other than bad requests are also reported
 * to Crashes. A successful post invalidates the map's entry, so the next read fetches it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Models.UserActivity
{
    public class UserActivitiesCacheController : CacheItemController<IEnumerable<UserActivityModel>>, IUserActivitiesSource
    {
        private int UserMapId { get; set; }

        private readonly SemaphoreSlim _userMapLock = new SemaphoreSlim(1, 1);

        protected override string Key => "UserActivityCacheController" + UserMapId;

        public UserActivitiesCacheController() : base(15 * 60)
        {
            // The field is assigned after the base constructor has run, so after construction it
            // holds 60.
            cacheExpirationTimeInSeconds = 60;
        }

        protected override IEnumerable<UserActivityModel> FetchData()
        {
            // Get Data from Rest API
            return RestUtils.GetItems<UserActivityModel>(RestApi.CreateClient(UrlConstants.API_URL), 
                string.Format(UrlConstants.MAPS_INITIAL_QUIZ, UserMapId));
        }

        protected override void UpdateData(Dictionary<string, object> model)
        {
            // Nothing to do here
        }

        public async Task<IEnumerable<UserActivityModel>> GetInitialQuizActivityById(int userMapId, bool reload = false)
        {
            await _userMapLock.WaitAsync();
            try
            {
                // The lock keeps this shared field, the key and the URL on this map until the data
                // is read.
                UserMapId = userMapId;
                // When reload is true, this map's entry is dropped before GetData, which forces a
                // fresh fetch.
                if(reload) Invalidate();
                return await Task.Run(GetData);
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in UserActivitiesCacheController.GetInitialQuizActivityById: {e.Message}");
                return new List<UserActivityModel>();
            }
            catch (Exception e) 
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Exception in UserActivitiesCacheController.GetInitialQuizActivityById: {e.Message}");
                return new List<UserActivityModel>();
            }
            finally
            {
                // The release sits in finally, so an exception or an early return never leaves the
                // semaphore held; a held semaphore would block every later call.
                _userMapLock.Release();
            }
        }
        public async Task<bool> PostInitialQuizByAnswer(int userMapId, Dictionary<string, object> answer)
        {
            await _userMapLock.WaitAsync();
            try
            {
                UserMapId = userMapId;
                await RestUtils.SimplePost(RestApi.CreateClient(UrlConstants.API_URL), 
                    string.Format(UrlConstants.MAPS_INITIAL_QUIZ_ANSWER, UserMapId), answer);
                // Invalidation happens while the lock is still held, so it clears this map's key
                // and not one set by another call.
                Invalidate();
                return true;
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in UserActivitiesCacheController.PostInitialQuizByAnswer: {e.Message}");
                return false;
            }
            catch (Exception e) 
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Exception in UserActivitiesCacheController.PostInitialQuizByAnswer: {e.Message}");
                return false;
            }
            finally
            {
                _userMapLock.Release();
            }
        }
        
        /// <summary>
        /// This acts on whatever UserMapId the latest call set, so it clears that map's entry only.
        /// </summary>
        public void InvalidateCache()
        {
            Invalidate();
        }
    }
}
