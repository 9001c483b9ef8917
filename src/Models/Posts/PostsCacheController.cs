/*
 * Serves post lists from the server through a cache base class, with one cache entry per list
 * kind: all posts, preview and saved. The kind is held in an AsyncLocal Type that Key and
 * FetchData read. Each public getter sets Type first, optionally invalidates, and then runs
 * GetData on a worker that inherits that value. GetPostFilter builds a query string and calls the
 * server directly, skipping the cache. Every fetching method logs and returns null on any
 * exception, so callers must handle a null list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using velvivan.Constants;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Models.Posts
{
    public class PostsCacheController : CacheItemController<IEnumerable<PostModel>>, IPostsSources
    {
        private const string Name = "PostsCacheController";
        private const string Preview = "preview";
        private const string Saved = "saved";

        /// <summary>
        /// Each async flow has its own value, so a Type set by one call does not change the Key
        /// seen by a call running in another flow.
        /// </summary>
        private readonly AsyncLocal<string> _type = new AsyncLocal<string>();
        private string Type
        {
            // An unset Type reads as empty, which makes Key just the Name and selects the
            // all-posts list.
            get { return _type.Value ?? string.Empty; }
            set { _type.Value = value; }
        }
        public PostsCacheController() : base(900)
        { }

        protected override string Key
        {
            // For example, Type "saved" gives the key "PostsCacheControllersaved", which is
            // separate from the preview and plain entries.
            get { return Name + Type; }
        }
        protected override IEnumerable<PostModel> FetchData()
        {
            var url = UrlConstants.POSTS;
            // For example, Type "preview" requests POSTS + "preview/", while an empty Type
            // requests POSTS unchanged.
            var urlApi = string.IsNullOrEmpty(Type) ? url : url + Type + "/";
            return RestUtils.GetItems<PostModel>(RestApi.CreateClient(UrlConstants.API_URL), urlApi);
        }

        protected override void UpdateData(Dictionary<string, object> model)
        {
        }

        public async Task<IEnumerable<PostModel>> GetPostFilter(int? typeId = null, int? categoryId = null)
        {
            try
            {
                Type = null;
                var parameters = CalculateUrlQueryParameter(typeId, categoryId);
                // With no filters the parameters are null and the plain posts URL is used; with
                // typeId 2 and categoryId 4 the URL is POSTS + "?type=2&category=4".
                var url = string.IsNullOrEmpty(parameters) ? UrlConstants.POSTS : UrlConstants.POSTS + parameters;
                var response =
                    await RestUtils.GetItemsAsync<PostModel>(RestApi.CreateClient(UrlConstants.API_URL), url);
                return response;
            }
            catch (RestUtils.BadRequestException ex)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in PostCacheControl GetPostFilter: {ex.Message}");
                return null;
            }
            catch (Exception ex)
            {
                // Unexpected errors are also sent to App Center before the null return, while bad
                // requests are only logged.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                LocalEnv.Instance.Log.Error($"Exception in PostCacheControl GetPostFilter: {ex.Message}");
                return null;
            }
        }

        public async Task<IEnumerable<PostModel>> GetPosts(bool reload = false)
        {
            try
            {
                // Type is per-call state read by Key and FetchData inside GetData, so it
                // must be set before that call; it flows into the worker started below.
                Type = null;
                if (reload)
                {
                    // This runs after Type is set because Key depends on Type.
                    Invalidate();
                }
                return await Task.Run(GetData);
            }
            catch (RestUtils.BadRequestException ex)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in PostsCacheController.GetPosts: {ex.Message}");
                return null;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                LocalEnv.Instance.Log.Error($"Exception in PostsCacheController.GetPosts: {ex.Message}");
                return null;
            }
        }

        public async Task<IEnumerable<PostModel>> GetPreview(bool reload = false)
        {
            try
            {
                // Selects the preview entry and the "preview/" sub-path for the GetData call
                // below.
                Type = Preview;
                if (reload)
                {
                    Invalidate();
                }
                return await Task.Run(GetData);
            }
            catch (RestUtils.BadRequestException ex)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in PostsCacheController.GetPreview: {ex.Message}");
                return null;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                LocalEnv.Instance.Log.Error($"Exception in PostsCacheController.GetPreview: {ex.Message}");
                return null;
            }
        }

        public async Task<IEnumerable<PostModel>> GetSaved(bool reload = false)
        {
            try
            {
                Type = Saved;
                if (reload)
                {
                    Invalidate();
                }
                return await Task.Run(GetData);
            }
            catch (RestUtils.BadRequestException ex)
            {
                LocalEnv.Instance.Log.Error($"BadRequestException in PostsCacheController.GetSaved: {ex.Message}");
                return null;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                LocalEnv.Instance.Log.Error($"Exception in PostsCacheController.GetSaved: {ex.Message}");
                return null;
            }
        }

        public void InvalidateCache()
        {
            // The empty string stands for the all-posts entry, matching the Key used when Type is
            // null.
            var typeList = new[] { string.Empty, Preview, Saved };

            foreach (var type in typeList)
            {
                // Type is switched before each Invalidate because Key reads it; after the loop it
                // stays Saved in this flow.
                Type = type;
                Invalidate();
            }
        }

        public void InvalidateCacheSaved()
        {
            Type = Saved;
            Invalidate();
        }

        /// <summary>
        /// Builds the query string from whichever filters are set; for example, only categoryId 7
        /// gives "?category=7". With neither filter it returns null rather than an empty string.
        /// </summary>
        private static string CalculateUrlQueryParameter(int? typeId = null, int? categoryId = null)
        {
            if (typeId != null && categoryId != null)
            {
                return $"?type={typeId}&category={categoryId}";
            }
            if (typeId != null && categoryId == null)
            {
                return $"?type={typeId}";
            }
            if (typeId == null && categoryId != null)
            {
                return $"?category={categoryId}";
            }

            return null;
        }
    }
}
