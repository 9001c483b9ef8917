/*
 * Billing contract built on Plugin.InAppBilling. It lists shop products and buys or restores a
 * subscription, each with an event name to track. It also turns a purchase exception into a
 * message string and reports whether a trial exists and its period.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using velvivan.Models.Product;

namespace velvivan.Libraries.Services.Purchase
{
	public interface IInAppBillingService
	{
		Task<List<ProductModel>> GetShopProductList();

		Task<InAppBillingPurchase> PurchaseSubscriptionAsync(string productId, string trackEvent);

		Task<InAppBillingPurchase> RestoreSubscriptionAsync(ProductModel product, string trackEvent);

		string GetMessagesThrowExceptionFromStatusCode(InAppBillingPurchaseException purchaseEx);

		bool IsTrialAvailable();

		string PeriodTrial();
	}
}
