// Stand-in for Plugin.InAppBilling: products, purchases and errors as the app reads them.
namespace Plugin.InAppBilling;

/// <summary>
/// The plugin's ItemType also has InAppPurchaseConsumable, which this stub lacks.
/// </summary>
public enum ItemType
{
    InAppPurchase,
    Subscription,
}

public class InAppBillingPurchase
{
    public string ProductId { get; set; }
    public string PurchaseToken { get; set; }
    public DateTime TransactionDateUtc { get; set; }
    public bool? IsAcknowledged { get; set; }
}

public class InAppBillingProduct
{
    public string ProductId { get; set; }
    public string LocalizedPrice { get; set; }
    public string CurrencyCode { get; set; }
    public InAppBillingProductAppleExtras AppleExtras { get; set; }
    public InAppBillingProductAndroidExtras AndroidExtras { get; set; }
}

public class InAppBillingProductAndroidExtras
{
    public List<SubscriptionOfferDetail> SubscriptionOfferDetails { get; set; }
}

public class SubscriptionOfferDetail
{
    public List<PricingPhase> PricingPhases { get; set; }
}

public class PricingPhase
{
    public string FormattedPrice { get; set; }
}

public class InAppBillingProductAppleExtras
{
    /// <summary>Null when the product has no introductory offer.</summary>
    public InAppBillingProductDiscount IntroductoryOffer { get; set; }
}

public class InAppBillingProductDiscount
{
    public PaymentMode PaymentMode { get; set; }
    public int NumberOfPeriods { get; set; }
    public ProductDiscountType Type { get; set; }
    public SubscriptionPeriod SubscriptionPeriod { get; set; }
}

public class SubscriptionPeriod
{
    public SubscriptionPeriodUnit Unit { get; set; }
    public int NumberOfUnits { get; set; }
}

public enum SubscriptionPeriodUnit
{
    Day,
    Week,
    Month,
    Year,
}

public enum PaymentMode
{
    PayAsYouGo,
    PayUpFront,
    FreeTrial,
}

public enum ProductDiscountType
{
    Introductory,
    Subscription,
}

/// <summary>
/// Only some of the plugin's errors; it also has values such as AlreadyOwned and ItemUnavailable.
/// </summary>
public enum PurchaseError
{
    GeneralError,
    AppStoreUnavailable,
    BillingUnavailable,
    PaymentInvalid,
    PaymentNotAllowed,
    UserCancelled,
}

public class InAppBillingPurchaseException : Exception
{
    public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString())
    {
        PurchaseError = error;
    }

    public PurchaseError PurchaseError { get; }
}
