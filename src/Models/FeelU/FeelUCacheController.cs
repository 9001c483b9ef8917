/*
 * Reads and writes FeelU data over REST, with the list kept in a cache entry managed by the base
 * CacheItemController. FetchData builds the list from the API whenever the base class asks for it.
 * List invalidates that entry and then reads through GetData, while Detail fetches one item
 * directly and bypasses the cache. SendNotification posts a payload for one item. Each public call
 * catches its own failures, logs them through LocalEnv, and returns null or false rather than
 * throwing.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Models.FeelU
{
    public class FeelUCacheController : CacheItemController<List<FeelUModel>>, IFeelUSource
    {
        public FeelUCacheController() : base(900)
        {
        }

        /// <summary>
        /// Fixed key with no id in it, so there is one cached FeelU list rather than one per item.
        /// </summary>
        protected override string Key => $"FeelUModel";

        protected override List<FeelUModel>? FetchData()
        {
            return RestUtils.GetItems<FeelUModel>(
                RestApi.CreateClient(UrlConstants.API_URL),
                UrlConstants.FEELU,
                1
            );
        }

        protected override void UpdateData(Dictionary<string, object> model)
        {
        }

        /// <summary>
        /// Goes straight to the API and skips the cache: Detail(7) requests FEELU_DETAIL with 7
        /// formatted into it.
        /// </summary>
        public async Task<FeelUModel> Detail(int id)
        {
            try
            {
                return await RestUtils.Get<FeelUModel>(
                    RestApi.CreateClient(UrlConstants.API_URL),
                    string.Format(UrlConstants.FEELU_DETAIL, id));
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in FeelUCacheController.Detail: {e.Message}");
                return null;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Exception in FeelUCacheController.Detail: {e.Message}");
                return null;
            }
        }

        public async Task<IEnumerable<FeelUModel>> List()
        {
            try
            {
                // Invalidate runs before every read, so List never answers from the entry cached
                // by an earlier call. GetData runs on the thread pool so the blocking fetch does
                // not hold up the caller.
                Invalidate();

                return await Task.Run(GetData);
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in FeelUCacheController.Get: {e.Message}");
                return null;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Exception in FeelUCacheController.Get: {e.Message}");
                return null;
            }
        }

        /// <summary>
        /// Returns true only when SimplePost completes without throwing. Any failure yields false
        /// and is logged, but unlike the other methods it is not sent to Crashes.
        /// </summary>
        public async ValueTask<bool> SendNotification(int id, Dictionary<string, object> model)
        {
            try
            {
                await RestUtils.SimplePost(
                    RestApi.CreateClient(),
                    string.Format(UrlConstants.FEELU_CREATE_NOTIFICATION, id),
                    model);
                return true;
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in FeelUCacheController.SendNotification: {e.Message}");
                return false;
            }
            catch (Exception e)
            {
                LocalEnv.Instance.Log.Error($"Error in send notification with id: '{id}', error: {e.Message}");
                return false;
            }
        }
    }
}
