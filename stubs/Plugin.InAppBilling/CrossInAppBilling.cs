// Stand-in for Plugin.InAppBilling: the process-wide store connection.
namespace Plugin.InAppBilling;

public static class CrossInAppBilling
{
    public static IInAppBilling Current { get; } = new InAppBillingStandIn();
}

public interface IInAppBilling
{
    Task<bool> ConnectAsync();

    Task DisconnectAsync();

    Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);

    Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);

    Task<bool> FinalizePurchaseAsync(string purchaseToken);

    Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
}
