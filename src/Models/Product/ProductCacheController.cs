/*
 * Loads the product list, optionally filtered by site, and keeps one cached copy under a single
 * fixed key. Get decides whether the cached list is still valid for the requested filter, sets
 * QueryParams and then calls the base class's GetData, which uses FetchData on a miss. The filter
 * lives in instance state, so FetchData always reads whatever the last Get stored. RouletteSpin
 * calls the API directly and never touches the cache.
 */
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Libraries.Cache;
using velvivan.Libraries.Network;
using velvivan.Libraries.Session;
using velvivan.Models.Promotions;

namespace velvivan.Models.Product
{
    public class ProductCacheController : CacheItemController<IEnumerable<ProductModel>>, IProductSource
    {
        protected override string Key => "ProductCacheController";

        /// <summary>
        /// Null means the request has no filter; otherwise it holds one "product_site" entry that
        /// FetchData sends with the request.
        /// </summary>
        private Dictionary<string, object> QueryParams { get; set; }

        protected override IEnumerable<ProductModel> FetchData()
        {
            return RestUtils.GetItems<ProductModel>(CreateClient(), UrlConstants.PRODUCTS, parameters: QueryParams);
        }

        protected override void UpdateData(Dictionary<string, object> model)
        {
        }

        public ProductCacheController() : base(900) { }

        public async Task<IEnumerable<ProductModel>> Get(int? site = null, bool reload = false)
        {
            try
            {
                // A forced reload clears the list first; the site checks below can clear it again,
                // which does no further harm.
                if (reload)
                {
                    Invalidate();
                }

                // QueryParams persists between calls. A first or changed site, or no site, clears the
                // cached list, which a call with another filter may have filled, so it matches.
                if (site != null)
                {
                    // Equals(object, object) compares the boxed values, so a stored 3 and a
                    // requested 3 keep the cache, while a stored 3 and a requested 5 clear it.
                    if (QueryParams == null || !Equals(QueryParams["product_site"], site))
                    {
                        Invalidate();
                    }
                    QueryParams = new()
                    {
                        { "product_site", site }
                    };
                }
                else
                {
                    // Every call without a site clears the cache, so unfiltered calls always fetch
                    // again.
                    Invalidate();
                    QueryParams = null;
                }

                return await Task.Run(GetData);
            }
            catch (RestUtils.BadRequestException ex)
            {
                LocalEnv.Instance.Log.Error("BadRequestException in ProductCacheController.Get: " + ex.Message);
                // A failure gives an empty list rather than null, so callers can enumerate the
                // result without a check.
                return new List<ProductModel>();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                LocalEnv.Instance.Log.Error("Exception in ProductCacheController.Get: " + ex.Message);
                return new List<ProductModel>();
            }
        }
        
        public async Task<ProductModel> RouletteSpin()
        {
            try
            {
                // The result is not cached, so each call makes a new request.
                return await RestUtils.Get<ProductModel>(CreateClient(), UrlConstants.ROULETTE_SPIN);
            }
            catch (RestUtils.BadRequestException ex)
            {
                LocalEnv.Instance.Log.Error("BadRequestException in ProductCacheController.RouletteSpin: " + ex.Message);
                // On failure the caller gets a blank ProductModel rather than null and has to tell
                // it apart by its contents.
                return new ProductModel();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                LocalEnv.Instance.Log.Error("Exception in ProductCacheController.RouletteSpin: " + ex.Message);
                return new ProductModel();
            }
        }
    }
}
