/*
 * Caches single user activities keyed by activity id and loads them from the REST API with the
 * user's chosen option flagged. It also sends patches, likes and truth-or-dare lookups. The base
 * cache learns which activity to use through the Id property, which Key, FetchData and UpdateData
 * all read. The two Get overloads hold a one-slot semaphore while they set Id and read data.
 * Failures are logged and turned into an empty model, false or null rather than thrown. The
 * overload that takes a UserModel replaces the options of select-and-match activities with the
 * user and the partner.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;
using velvivan.Models.User;

namespace velvivan.Models.UserActivity
{
    public class UserActivityCacheController : CacheItemController<UserActivityModel>, IUserActivitySource
    {
        public UserActivityCacheController() : base(15 * 60)
        {
            // The field is assigned after the base constructor, so after construction it holds 60.
            cacheExpirationTimeInSeconds = 60;
        }

        private int Id { get; set; }

        private readonly SemaphoreSlim _idLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// There is one entry per activity id; for example, id 42 maps to
        /// "UserActivityCacheController42".
        /// </summary>
        protected override string Key => "UserActivityCacheController" + Id;

        /// <summary>
        /// Returns the fetched model with the answered option flagged; a model with no activity or
        /// no options is returned unchanged.
        /// </summary>
        protected override UserActivityModel FetchData()
        {
            // Get Data from Rest API
            var userActivity = RestUtils.GetItem<UserActivityModel>(RestApi.CreateClient(),
                string.Format(UrlConstants.USER_ACTIVITY, Id));
            
            // Get the option selected by user
            if (userActivity.Activity?.Options == null) return userActivity;
            
            // Options are matched by id against the answer's SelectedOption, and the flag is set
            // on the fetched objects so the select view shows the choice.
            var optionsSelected = userActivity.Activity.Options
                .Where(option => option.Id == userActivity.Answer?.SelectedOption);
                
            // Establish attribute true corresponding to the option selected by user to display properly in view select
            foreach (var option in optionsSelected) 
                option.Selected = true;
                    
            return userActivity;
        }

        /// <summary>
        /// The PATCH targets the URL built from Id, so Id must already name the activity when this
        /// runs.
        /// </summary>
        protected override void UpdateData(Dictionary<string, object> model)
        {
            // Patch Data from Rest API
            RestUtils.Patch<UserActivityModel>(RestApi.CreateClient(), 
                string.Format(UrlConstants.USER_ACTIVITY, Id), model);
        }

        public async Task<UserActivityModel> Get(int id, bool reload = false)
        {
            try
            {
                // The wait sits inside the outer try, so a fetch failure is caught only after the
                // inner finally has released the semaphore.
                await _idLock.WaitAsync();
                try
                {
                    Id = id;
                    // When reload is true, this id's entry is dropped before GetData, which forces
                    // a refetch.
                    if(reload) Invalidate();
                    return await Task.Run(GetData);
                }
                finally
                {
                    _idLock.Release();
                }
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in UserActivityCacheController.Get: {e.Message}");
                // On error this returns a new default model instead of null, so callers always
                // receive an instance.
                return new UserActivityModel();
            }
            catch (Exception e) 
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Exception in UserActivityCacheController.Get: {e.Message}");
                return new UserActivityModel();
            }
        }

        public async Task<UserActivityModel> Get(int id, UserModel user, bool reload = false)
        {
            try
            {
                await _idLock.WaitAsync();
                try
                {
                    Id = id;
                    if(reload) Invalidate();
                    // The options are replaced after GetData and while the lock is still held, so
                    // Id cannot change in between.
                    return SetOptionsWithProfile(await Task.Run(GetData), user);
                }
                finally
                {
                    _idLock.Release();
                }
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in UserActivityCacheController.Get: {e.Message}");
                return new UserActivityModel();
            }
            catch (Exception e) 
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Exception in UserActivityCacheController.Get: {e.Message}");
                return new UserActivityModel();
            }
        }
        
        public async Task<bool> Update(int userActivityId, Dictionary<string, object> answer)
        {
            try
            {
                // Id is set first so that the PATCH URL and the invalidated key both refer to this
                // activity.
                Id = userActivityId;
                // Patch method is asynchronous but this not return a result, only changes the model cached. 
                await Task.Run(() => UpdateDataAndInvalidateCache(answer));
                return true;
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in UserActivityCacheController.Update: {e.Message}");
                return false;
            }
            catch (Exception e) 
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Exception in UserActivityCacheController.Update: {e.Message}");
                return false;
            }
        }

        public async Task<UserActivityModel> GetTruthOrDareActivity(int truthOrDareId, int userActivityId)
        {
            try
            {
                // Get Data from Rest API
                
                return await RestUtils.Get<UserActivityModel>(RestApi.CreateClient(),
                    string.Format(UrlConstants.USER_ACTIVITY_TRUTH_OR_DARE, userActivityId), 
                        new Dictionary<string, object>(){{"topic_id", truthOrDareId}});
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Error in get activity detail: {userActivityId}, Exception: {e}");
                return null;
            }
        }
        
        public async Task<bool> Like(int id)
        {
            try
            {
                Id = id;
                // The like is sent as a GET and its response is discarded; invalidating afterwards
                // makes the next Get for this id refetch.
                await RestUtils.Get<UserActivityModel>(RestApi.CreateClient(), 
                    string.Format(UrlConstants.LIKE_USER_ACTIVITY, id));
                Invalidate();
                return true;
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in UserActivityCacheController.Like: {e.Message}");
                return false;
            }
            catch (Exception e) 
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Exception in UserActivityCacheController.Like: {e.Message}");
                return false;
            }
        }
        
        public void InvalidateCache()
        {
            Invalidate();
        }

        public void InvalidateCache(int userActivityId)
        {
            // Id is set first because Invalidate acts on the key built from it; for example, 42
            // clears "UserActivityCacheController42".
            Id = userActivityId;
            Invalidate();
        }

        /// <summary>
        /// Only select-and-match-relationship activities change; for them the options become the
        /// user first and then, if present, the partner, each with an image shown.
        /// </summary>
        private static UserActivityModel SetOptionsWithProfile(UserActivityModel userActivity, UserModel user)
        {
            // A null Activity makes this comparison unequal, so the method returns early and the
            // later Activity accesses never see null.
            if (userActivity.Activity?.EnumResourceType != TopicEnum.ActivitySelectAndMatchRelationship)
                return userActivity;

            var options = new List<Models.Activities.OptionsModel>
            {
                new()
                {
                    Id = user.Id, OptionText = user.FirstName, Image = user.UserAvatar, ShowImage = true
                }
            };

            var user2 = user.CoupleInfo;
            if (user2 == null)
            {
                // Without a partner, the options list holds only the user.
                userActivity.Activity.Options = new List<Models.Activities.OptionsModel>(options);
                return userActivity;
            }

            options.Add(new Models.Activities.OptionsModel
            {
                Id = user2.Id, OptionText = user2.FirstName, Image = user.CoupleImage, ShowImage = true
            });

            userActivity.Activity.Options = new List<Models.Activities.OptionsModel>(options);

            return userActivity;
        }
    }
}
