using Microsoft.AppCenter.Crashes;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Models.ActivitiesTopic
{
    /// <summary>
    /// The premium topics with the user's lock state; the list is cached, a detail is always
    /// fetched.
    /// </summary>
    public class ActivityTopicPremiumCacheController : CacheItemController<List<ActivityTopicPremium>>, IActivityTopicPremiumSources
    {
        public ActivityTopicPremiumCacheController() : base(900)
        {
        }

        protected override string Key => "ActivityTopicPremiumCacheController";

        protected override List<ActivityTopicPremium> FetchData()
        {
            return RestUtils.GetItems<ActivityTopicPremium>(RestApi.CreateClient(), UrlConstants.PREMIUMLIST);
        }

        protected override void UpdateData(Dictionary<string, object> model)
        {
        }

        /// <summary>
        /// Returns null on failure.
        /// </summary>
        public async Task<IEnumerable<ActivityTopicPremium>> Get()
        {
            try
            {
                return await Task.Run(GetData);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Exception in ActivityTopicPremiumCacheController.Get: {e.Message}");
                return null;
            }
        }

        /// <summary>
        /// Fetches the topic's current state (lock, user activities) from the server; errors go to
        /// the caller.
        /// </summary>
        public async Task<ActivityTopicPremium> Detail(ActivityTopicPremium activityTopicPremium)
        {
            return await RestUtils.Get<ActivityTopicPremium>(RestApi.CreateClient(),
                UrlConstants.PREMIUMLIST + activityTopicPremium.Id + "/");
        }
    }
}
