/*
 * Gets one post by id, lists post types synchronously, and invalidates the cache.
 */
using Prism.Mvvm;
using velvivan.Constants.Enums;

namespace velvivan.Models.Posts
{
	public interface IPostSources
	{
		Task<PostModel> GetPost(int postId);
		List<PostTypeModel> GetPostTypes();
		void InvalidateCache();
	}
}
