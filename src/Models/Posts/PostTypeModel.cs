/*
 * Describes one post type: an id, an icon and a name string, and its enum value.
 */
using System;
using velvivan.Constants.Enums;

namespace velvivan.Models.Posts
{
    public class PostTypeModel
    {
        public int Id { get; set; }
        public String Icon { get; set; }
        public String Name { get; set; }
        public PostTypeEnum Type { get; set; }
    }
}
