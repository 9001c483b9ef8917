using Microsoft.AppCenter.Crashes;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Models.UserActivity
{
    /// <summary>
    /// The partner's newly answered activities for the daily cards; marking one as seen drops the
    /// cached list.
    /// </summary>
    public class DailyCoupleActivitySourceCacheController : CacheItemController<List<DailyCoupleUserActivityModel>>, IDailyCoupleActivitySource
    {
        /// <summary>
        /// Set by MarkAsRead before the update; the patch url is built from it.
        /// </summary>
        private int _userActivityId;

        public DailyCoupleActivitySourceCacheController() : base(900)
        {
        }

        protected override string Key => "DailyCoupleActivitySourceCacheController";

        protected override List<DailyCoupleUserActivityModel> FetchData()
        {
            return RestUtils.GetItems<DailyCoupleUserActivityModel>(RestApi.CreateClient(), UrlConstants.DAILY_CARDS);
        }

        protected override void UpdateData(Dictionary<string, object> model)
        {
            RestUtils.Patch<DailyCoupleUserActivityModel>(RestApi.CreateClient(),
                string.Format(UrlConstants.DAILY_CARD, _userActivityId), model);
        }

        /// <summary>
        /// Returns an empty list on failure, so the daily cards page closes as when there is none.
        /// </summary>
        public async Task<IEnumerable<DailyCoupleUserActivityModel>> Get()
        {
            try
            {
                return await Task.Run(GetData) ?? new List<DailyCoupleUserActivityModel>();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Exception in DailyCoupleActivitySourceCacheController.Get: {e.Message}");
                return new List<DailyCoupleUserActivityModel>();
            }
        }

        public async Task<bool> MarkAsRead(int userActivityId, Dictionary<string, object> model)
        {
            try
            {
                _userActivityId = userActivityId;
                await Task.Run(() => UpdateDataAndInvalidateCache(model));
                return true;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Exception in DailyCoupleActivitySourceCacheController.MarkAsRead: {e.Message}");
                return false;
            }
        }

        public void InvalidateCache()
        {
            Invalidate();
        }
    }
}
