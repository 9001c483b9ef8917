using Microsoft.AppCenter.Crashes;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Models.UserMaps
{
    /// <summary>
    /// The user's maps (levels) of one journey category, one cache entry per category.
    /// </summary>
    public class UserMapsCacheController : CacheItemController<IEnumerable<UserMapsModel>>, IUserMapsSource
    {
        private int _categoryId;

        protected override string Key => "UserMapsCacheController" + _categoryId;

        public UserMapsCacheController()
            : base(900)
        {
            // Progress changes as activities are answered, so entries expire after a minute, as
            // in UserMapCacheController.
            cacheExpirationTimeInSeconds = 60;
        }

        protected override IEnumerable<UserMapsModel> FetchData()
        {
            return RestUtils.GetItems<UserMapsModel>(RestApi.CreateClient(), UrlConstants.MAPS, 1,
                new Dictionary<string, object> { { "category", _categoryId } });
        }

        protected override void UpdateData(Dictionary<string, object> model)
        {
        }

        /// <summary>
        /// Returns an empty list on failure, as UserMapCacheController returns an empty map.
        /// </summary>
        public async Task<IEnumerable<UserMapsModel>> Get(int categoryId, bool reload = false)
        {
            try
            {
                // The key is built from this field, so it is set before Invalidate and GetData.
                _categoryId = categoryId;
                if (reload)
                {
                    Invalidate();
                }

                return await Task.Run(GetData) ?? new List<UserMapsModel>();
            }
            catch (RestUtils.BadRequestException ex)
            {
                LocalEnv.Instance.Log.Error("BadRequestException in UserMapsCacheController.Get: " + ex.Message);
                return new List<UserMapsModel>();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                LocalEnv.Instance.Log.Error("Exception in UserMapsCacheController.Get: " + ex.Message);
                return new List<UserMapsModel>();
            }
        }

        public void InvalidateCache()
        {
            Invalidate();
        }
    }
}
