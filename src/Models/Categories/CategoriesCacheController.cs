/*
 * Supplies categories from the server, keeping the full list in a base cache whose key, loader and
 * update hook are the overrides here. GetCategory and GetCategories read through that cache with
 * GetData on a worker thread, while GetCategoriesItems calls a separate explore endpoint directly
 * and shapes the result for a selectable list. Each public method logs errors, reports non-request
 * failures to App Center Crashes, and returns null instead of throwing, so callers must handle a
 * null result.
 */
using DryIoc.ImTools;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Libraries.Cache;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;

namespace velvivan.Models.Categories
{
    public class CategoriesCacheController : CacheItemController<IEnumerable<CategoryModel>>, ICategorySource
    {
        /// <summary>
        /// The key is fixed, so every method shares one cached category list.
        /// </summary>
        protected override string Key
        {
            get { return "CategoriesModel"; }
        }

        public CategoriesCacheController() : base(900) { }

        protected override IEnumerable<CategoryModel> FetchData()
        {
            // Loads every category, and each one has IsBusy cleared before the list goes to the
            // cache.
            var categories = RestUtils.GetItems<CategoryModel>(RestApi.CreateClient(UrlConstants.API_URL), UrlConstants.CATEGORIES);

            foreach (var category in categories)
            {
                category.IsBusy = false;
            }

            return categories;
        }

        /// <summary>
        /// Categories are not updated from here, so this hook does nothing.
        /// </summary>
        protected override void UpdateData(Dictionary<string, object> model) { }

        public async Task<CategoryModel> GetCategory(int categoryId)
        {
            try
            {
                // Invalidate runs before every lookup here, whereas in GetCategories it depends on
                // the reload flag.
                Invalidate();
                var categories = await Task.Run(GetData);

                // FindFirst yields null when no category carries the requested id.
                return categories.FindFirst(x => x.Id == categoryId);
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error("BadRequestException in CategoriesCacheController.GetCategory: " + e.Message);
                return null;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error("Exception in CategoriesCacheController.GetCategory: " + e.Message);
                return null;
            }
        }

        public async Task<IEnumerable<GenericModel>> GetCategoriesItems()
        {
            try
            {
                // Skips the cache and asks the explore endpoint on every call.
                var categories = await RestUtils.GetItemsAsync<CategoryModel>(RestApi.CreateClient(UrlConstants.API_URL), UrlConstants.CATEGORIES_EXPLORE);

                // Keeps only non-null, non-initial categories of the Map type, and ToList fixes
                // that filtered set before it is mapped.
                categories = categories.Where(x => x != null && x.Initial == false && x.CategoryType == CategoryTypeEnum.Map).ToList();

                // The result opens with a preselected "all content" entry with Id 0. For example,
                // five server categories of which three pass the filter give four items, with that
                // entry first.
                List<GenericModel> result = new()
                {
                    new GenericModel
                    {
                        Id = 0,
                        Text = Translate.Text("AllContent"),
                        Selected = true,
                        PrimaryColor = null,
                        Image = null
                    }
                };

                result.AddRange(categories.Select(category => new GenericModel
                {
                    Id = category.Id,
                    Text = category.Name,
                    PrimaryColor = category.PrimaryColor,
                    Image = category.Icon
                }));

                return result;
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error("BadRequestException in CategoriesCacheController.GetCategoriesItems: " + e.Message);
                return null;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error("Exception in CategoriesCacheController.GetCategoriesItems: " + e.Message);
                return null;
            }
        }

        public async Task<IEnumerable<CategoryModel>> GetCategories(bool reload = false)
        {
            try
            {
                if (reload)
                {
                    Invalidate();
                }

                var categies = await Task.Run(GetData);
                // Where is lazy, so dropping initial and non-Map categories happens when the
                // caller enumerates the result, not inside this try block.
                return categies.Where(x => x.Initial == false && x.CategoryType == CategoryTypeEnum.Map);
            }
            catch (RestUtils.BadRequestException e)
            {
                LocalEnv.Instance.Log.Error("BadRequestException in CategoriesCacheController GetCategories: " + e.Message);
                return null;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error("Exception in CategoriesCacheController GetCategories: " + e.Message);
                return null;
            }
        }

        public void InvalidateCache()
        {
            Invalidate();
        }
    }
}
