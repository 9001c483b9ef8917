/*
 * Sends purchase operations to the REST API for the current session: Generate records a new
 * purchase, Find reads one back by id and Update patches it. Each method catches its own errors,
 * logs them, reports them to Crashes and returns false or null instead of throwing. Generate also
 * sends an analytics event, but only after the post succeeds. There is no state shared between
 * calls, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using velvivan.Libraries.Session;
using velvivan.Libraries.Network;
using velvivan.Constants;
using velvivan.Models.Product;
using velvivan.Constants.Enums;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Devices;
using RestSharp;
using SkiaSharp;
using System.Linq;

namespace velvivan.Models.Purchases
{
    public class PurchaseService : RestApi, IPurchaseService
    {
        #region IPurchaseService

        public async Task<bool> Generate(string productId, string token, string price, SubscriptionTypeEnum paywallType)
        {
            try
            {
                // mobile_so_type is "android" only on Android, and any other platform is sent as
                // "ios". paywall_type goes as the enum's integer value.
                var parameters = new Dictionary<string, object>
                {
                    { "product_id", productId },
                    { "token", token },
                    { "price", price },
                    { "mobile_so_type", DeviceInfo.Platform == DevicePlatform.Android ? "android" : "ios" },
                    { "paywall_type", (int)paywallType }
                };

                await RestUtils.SimplePost(CreateClient(), UrlConstants.PURCHASES, parameters);

                // This line is reached only when SimplePost does not throw, so failed purchases
                // send no Shop-Product event; a missing user is sent as an empty string.
                Analytics.TrackEvent("Shop-Product", new Dictionary<string, string> { { "product", productId }, { "user", LocalEnv.Instance.CurrentSession.User?.Email ?? string.Empty } });
                return true;
            }
            catch (Exception ex)
            {
                LocalEnv.Instance.Log.Error("Error in PostPurchase");
                // Price may be null, so it is turned into an empty string for the error
                // properties.
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Api", "PostPurchase" }, { "product", productId }, { "price", price ?? string.Empty }, { "user", LocalEnv.Instance.CurrentSession.User?.Email ?? string.Empty } });
                return false;
            }
        }

        public async Task<ProductModel> Find(int id)
        {
            try
            {
                var models = await RestUtils.GetItemsAsync<ProductModel>(CreateClient(), string.Format(UrlConstants.GET_PURCHASE, id));
                // Only the first match is used, and an empty result gives null, the same value as
                // an error.
                return models.Count > 0 ? models.First() : null;
            }
            catch (Exception ex)
            {
                LocalEnv.Instance.Log.Error("Error in GetPurchase");
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Api", "GetPurchase" }, { "ProductId", id.ToString() } });
                return null;
            }
        }

        public async Task<bool> Update(ProductModel product, string token)
        {
            // A null product returns false without making any request.
            if (product == null) return false;

            var parameters = new Dictionary<string, object>();

            // A null or empty token is left out, so the patch can be sent with an empty parameter
            // set.
            if (!string.IsNullOrEmpty(token))
            {
                parameters.Add("token", token);
            }

            try
            {
                // The patched model in the response is discarded, and only success or failure
                // reaches the caller.
                await RestUtils.PatchAsync<ProductModel>(CreateClient(), string.Format(UrlConstants.PURCHASE, product.Id), parameters);
                return true;
            }
            catch (Exception ex)
            {
                LocalEnv.Instance.Log.Error("Error in PatchPurchase");
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Api", "PostPurchase" } });
                return false;
            }
        }

        #endregion
    }
}
