/*
 * Keeps a process-wide list of post ids without duplicates, which any caller can read, add to or
 * empty.
 */
using System.Collections.Generic;

namespace velvivan.Models.Posts
{
    public static class PostUtil
    {
        public static List<int> PostsId { get; set; } = new List<int>();

        public static void SetPostsId(int postsId)
        {
            // Linear scan; for example, adding 5 to [3, 5] leaves the list unchanged.
            if (PostsId.FindIndex(x => x == postsId) == -1)
            {
                PostsId.Add(postsId);
            }
        }

        public static void ClearPostsId()
        {
            PostsId.Clear();
        }
    }
}
