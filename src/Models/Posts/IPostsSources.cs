/*
 * Reads post collections: posts filtered by optional type and category ids, all posts, a preview
 * set, or saved posts. Saved posts have their own invalidation method, separate from
 * InvalidateCache.
 */
using Prism.Mvvm;
using velvivan.Constants.Enums;

namespace velvivan.Models.Posts
{
	public interface IPostsSources
	{
		Task<IEnumerable<PostModel>> GetPostFilter(int? typeId = null, int? categoryId = null);

		Task<IEnumerable<PostModel>> GetPosts(bool reload = false);

		Task<IEnumerable<PostModel>> GetPreview(bool reload = false);

		Task<IEnumerable<PostModel>> GetSaved(bool reload = false);

		void InvalidateCache();
		void InvalidateCacheSaved();
	}
}
