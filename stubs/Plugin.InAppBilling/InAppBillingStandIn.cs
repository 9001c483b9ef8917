// Stand-in for Plugin.InAppBilling: a store that lists the app's subscriptions with prices and is never paid.
// Buying ends as a user who cancels, and there is nothing to restore, unless a test sets a purchase (SetPurchase).
namespace Plugin.InAppBilling;

public class InAppBillingStandIn : IInAppBilling
{
    private static readonly Dictionary<string, string> Prices = new()
    {
        ["sub_weekly"] = "2,99 €",
        ["sub_month"] = "9,99 €",
        ["sub_month_low"] = "6,99 €",
        ["sub_month_high"] = "12,99 €",
        ["sub_trimesterly"] = "24,99 €",
        ["sub_semiannual"] = "44,99 €",
        ["sub_annual"] = "59,99 €",
        ["sub_annual_promo"] = "39,99 €",
    };

    private static InAppBillingPurchase _purchase;

    /// <summary>
    /// For tests only: the purchase the store holds from now on (null: none). PurchaseAsync of its product returns it,
    /// GetPurchasesAsync lists it.
    /// </summary>
    public static void SetPurchase(InAppBillingPurchase purchase)
    {
        _purchase = purchase;
    }

    public Task<bool> ConnectAsync() => Task.FromResult(true);

    public Task DisconnectAsync() => Task.CompletedTask;

    public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
    {
        var products = productIds.Where(Prices.ContainsKey).Select(id => new InAppBillingProduct
        {
            ProductId = id,
            LocalizedPrice = Prices[id],
            CurrencyCode = "EUR",
            AndroidExtras = new InAppBillingProductAndroidExtras
            {
                SubscriptionOfferDetails = [new SubscriptionOfferDetail { PricingPhases = [new PricingPhase { FormattedPrice = Prices[id] }] }],
            },
            AppleExtras = new InAppBillingProductAppleExtras(),
        });
        return Task.FromResult<IEnumerable<InAppBillingProduct>>(products.ToList());
    }

    public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
    {
        var purchase = _purchase;
        if (purchase?.ProductId != productId)
        {
            throw new InAppBillingPurchaseException(PurchaseError.UserCancelled);
        }
        return Task.FromResult(purchase);
    }

    public Task<bool> FinalizePurchaseAsync(string purchaseToken)
    {
        var purchase = _purchase;
        if (purchase?.PurchaseToken != purchaseToken)
        {
            return Task.FromResult(false);
        }
        purchase.IsAcknowledged = true;
        return Task.FromResult(true);
    }

    public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
    {
        var purchase = _purchase;
        IEnumerable<InAppBillingPurchase> purchases = purchase == null ? [] : [purchase];
        return Task.FromResult(purchases);
    }
}
