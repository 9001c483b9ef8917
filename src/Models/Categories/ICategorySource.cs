/*
 * Reads one category by id, the generic category items, or all categories. GetCategories takes a
 * reload flag that defaults to false, and InvalidateCache deals with cached data.
 */
using Prism.Mvvm;
using velvivan.Constants.Enums;

namespace velvivan.Models.Categories
{
	public interface ICategorySource
    {
        Task<CategoryModel> GetCategory(int categoryId);
        Task<IEnumerable<GenericModel>> GetCategoriesItems();
        Task<IEnumerable<CategoryModel>> GetCategories(bool reload = false);
        void InvalidateCache();
    }
}
