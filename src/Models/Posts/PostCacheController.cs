/*
 * Fetches single posts from the API by id, keeps each one cached under an id-specific key, and can
 * later drop every cached post it has fetched. GetPost sets the shared Id under a lock and runs
 * the base class's GetData, which builds Key from that Id and calls FetchData on a miss. FetchData
 * records each fetched id through PostUtil, and InvalidateCache walks that record to clear the
 * matching entries. GetPostTypes is separate and returns a fixed list of post categories.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;
using velvivan.Libraries.i18n;
using velvivan.Models.Product;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using velvivan.ViewModels;

namespace velvivan.Models.Posts
{
    /// <summary>
    /// Caches one post per id, and the key is the name plus the current Id, for example
    /// "PostCacheControl42". Id is shared instance state, so GetPost calls on one instance
    /// run one at a time.
    /// </summary>
    public class PostCacheController : CacheItemController<PostModel>, IPostSources
    {
        private const string Name = "PostCacheControl";
        /// <summary>
        /// Shared by Key, FetchData and InvalidateCache; it has to hold the wanted post id whenever
        /// any of them runs.
        /// </summary>
        private int Id { get; set; }
        /// <summary>
        /// A count of one lets a single GetPost at a time change Id and read through the cache.
        /// </summary>
        private readonly SemaphoreSlim _idLock = new SemaphoreSlim(1, 1);

        protected override string Key => Name + Id.ToString();

        protected override PostModel FetchData()
        {
            // Records the id so that InvalidateCache can later find this post's cache entry and
            // clear it.
            PostUtil.SetPostsId(Id);
            return RestUtils.GetItem<PostModel>(CreateClient(UrlConstants.API_URL), string.Format(UrlConstants.POST, Id));
        }

        protected override void UpdateData(Dictionary<string, object> model)
        {
        }

        public async Task<PostModel> GetPost(int postId)
        {
            try
            {
                await _idLock.WaitAsync();
                try
                {
                    Id = postId;
                    // The lock stays held until the background GetData finishes, so Id cannot
                    // change between building Key and running FetchData.
                    return await Task.Run(GetData);
                }
                finally
                {
                    _idLock.Release();
                }
            }
            catch (RestUtils.BadRequestException ex)
            {
                // A bad request is only logged and is not reported to Crashes, and the caller gets
                // null, as with any other failure.
                LocalEnv.Instance.Log.Error("BadRequestException in PostCacheControl GetPost: " + ex.Message);
                return null;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                LocalEnv.Instance.Log.Error("Exception in PostCacheControl GetPost: " + ex.Message);
                return null;
            }
        }

        public List<PostTypeModel> GetPostTypes()
        {
            // A new list is built on each call; Pills and Videos go through Translate.Text, while
            // Tests and Podcasts keep fixed text.
            return new List<PostTypeModel>()
            {
                new() { Id = 1, Name = Translate.Text("Pills"), Icon = "article.svg", Type = PostTypeEnum.Pill},
                new() { Id = 4, Name = "Tests", Icon = "question.svg", Type = PostTypeEnum.Quiz},
                new() { Id = 3, Name = "Podcasts", Icon = "podcast.svg", Type = PostTypeEnum.Podcast},
                new() { Id = 2, Name = Translate.Text("Videos"), Icon = "camera.svg", Type = PostTypeEnum.Video}
            };
        }

        public void InvalidateCache()
        {
            // Id is set to each recorded id in turn so that Invalidate targets that post's key,
            // for example "PostCacheControl42" and then "PostCacheControl7".
            foreach (var postId in PostUtil.PostsId)
            {
                Id = postId;
                Invalidate();
            }
            // Empties the record, so a second call with nothing fetched in between clears nothing.
            PostUtil.ClearPostsId();
        }

        public PostCacheController() : base(900) { }
    }
}
