/*
 * Plain model for one category option, holding only its name.
 */
namespace velvivan.Models.Categories
{
    public class CategoryOptionModel
    {
        public string Name { get; set; }
    }
}
