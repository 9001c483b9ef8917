/*
 * Loads shop subscription products from the product source, adds store prices and trial details
 * from the in-app billing plugin, and runs purchase and restore flows against the store.
 * GetShopProductList calls GetProductsFromBack and then GetPricesSubscriptionAsync, which turns
 * multi-month prices into a per-month figure. That pricing step also sets the trial flag and
 * period returned by IsTrialAvailable and PeriodTrial, so those two only reflect data after a shop
 * load. Each store flow connects to billing and disconnects in a finally block, and errors are
 * logged or tracked and returned as null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using DryIoc.ImTools;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Plugin.InAppBilling;
using velvivan.Libraries.Log;
using velvivan.Libraries.Session;
using velvivan.Libraries.Session.SessionModels;
using velvivan.Models.Product;

namespace velvivan.Libraries.Services.Purchase;

[SuppressMessage("ReSharper", "ConvertToUsingDeclaration")]
public class InAppBillingService : IInAppBillingService
{
    private readonly IProductSource _productSource;
    /// <summary>
    /// Read once when the type is first initialized, so every analytics event carries the email of
    /// the session active at that moment, or an empty string when there is no user.
    /// </summary>
    private static readonly string UserEmail = LocalEnv.Instance.CurrentSession.User?.Email ?? string.Empty;
    /// <summary>
    /// IsTrial is set by CalculateIsFreeTrial and PeriodIsTrial by CalculatePeriodFreeTrial, both
    /// at the end of a successful price load; until then IsTrial is false and PeriodIsTrial is
    /// null.
    /// </summary>
    private bool IsTrial { get; set; }
    private string PeriodIsTrial { get; set; }

    public InAppBillingService(IProductSource productSource)
    {
        this._productSource = productSource;
    }

    /// <summary>
    /// Returns null when the product source fails. Otherwise the list comes back from the pricing
    /// step, which still returns it on store errors, with whatever prices were filled before the
    /// failure.
    /// </summary>
    public async Task<List<ProductModel>?> GetShopProductList()
    {
        try
        {
            var products = await GetProductsFromBack();
            if (products == null)
            {
                return null;
            }
            return await GetPricesSubscriptionAsync(products);
        }
        catch (Exception e)
        {
            LocalEnv.Instance.Log.Error($"Error in get products in shop: {e}");
            return null;
        }
    }

    /// <summary>
    /// Sends analytics events named trackEvent plus -Start, -Connected, -PurchaseComplete (only on
    /// a null purchase or an exception) and -Finish, all keyed by the same user email. Every
    /// failure returns null, so a non-null result is a purchase the store returned.
    /// </summary>
    public async Task<InAppBillingPurchase?> PurchaseSubscriptionAsync(string productId, string trackEvent)
    {
        try
        {
            Analytics.TrackEvent(trackEvent + "-Start", new Dictionary<string, string>
            {
                { "purchase", "start shop: " + productId },
                { "user", UserEmail }
            });

            // Without internet the method returns null before connecting; no -PurchaseComplete
            // event is sent in this case, though the finally block still runs.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return null;
            }

            var connected = await CrossInAppBilling.Current.ConnectAsync();
            if (connected == false)
                //we are offline or can't connect, don't try to purchase 
            {
                // Throwing here sends a failed connection to the InAppBillingPurchaseException
                // handler below, which logs it and records the GeneralError code.
                throw new InAppBillingPurchaseException(PurchaseError.GeneralError);
            }

            Analytics.TrackEvent(trackEvent + "-Connected");

            var purchase = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.Subscription);

            if (purchase == null)
            {
                Analytics.TrackEvent(trackEvent + "-PurchaseComplete", new Dictionary<string, string>
                {
                    { "purchase", "failed: null" },
                    { "user", UserEmail }
                });
                return null;
            }
            
            // Acknowledge purchase, only Android needs it
            if (purchase.IsAcknowledged == false)
            {
                // A null IsAcknowledged also skips this block, so only a purchase explicitly
                // marked unacknowledged is finalized with its token, and only on Android.
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    var responseCodes = await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.PurchaseToken!);
                }
            }
            return purchase;

        }
        catch (InAppBillingPurchaseException purchaseEx)
        {
            Analytics.TrackEvent(trackEvent + "-PurchaseComplete", new Dictionary<string, string>
            {
                { "purchase", "failed: " + purchaseEx.PurchaseError },
                { "user", UserEmail }
            });
            var logger = LocalEnv.Instance.Log;
            logger.Error("Issue connecting: " + purchaseEx);
            return null;
        }
        catch (Exception ex)
        {
            Analytics.TrackEvent(trackEvent + "-PurchaseComplete", new Dictionary<string, string>
            {
                { "purchase", "failed: misc" },
                { "user", UserEmail }
            });
            var logger = LocalEnv.Instance.Log;
            logger.Error("Issue connecting: " + ex);
            return null;
        }
        finally
        {
            // Runs on every exit, including the early offline return and both exception handlers,
            // so -Finish is always sent and the billing connection is closed.
            Analytics.TrackEvent(trackEvent + "-Finish", new Dictionary<string, string>
            {
                { "purchase", "failed: null" },
                { "user", UserEmail }
            });
            await CrossInAppBilling.Current.DisconnectAsync();
        }
    }

    /// <summary>
    /// Finds the newest store subscription purchase for the product's id and returns it, finalizing
    /// it first when it may still need acknowledging. Null means no matching purchase or an error;
    /// only the error path sends the -Restore analytics event.
    /// </summary>
    public async Task<InAppBillingPurchase?> RestoreSubscriptionAsync(ProductModel product, string trackEvent)
    {
        try
        {
            var connected = await CrossInAppBilling.Current.ConnectAsync();
            if (connected == false)
                //we are offline or can't connect, don't try to restore
            {
                throw new InAppBillingPurchaseException(PurchaseError.GeneralError);
            }

            //check purchases
            var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription);
            purchases = purchases.ToList();
            if (purchases == null ||
                    !purchases.Any(p => p.ProductId == product.ProductId))
            {
                return null;
            }

            // Ordering by TransactionDateUtc descending puts the latest purchase at index 0, so of
            // two matching purchases the one with the later transaction time is returned.
            var subscriptions = purchases.Where(p => p.ProductId == product.ProductId)
                .OrderByDescending(i => i.TransactionDateUtc).ToList();
            var recentSubscription = subscriptions[0];
            //check for null just in case
            if (recentSubscription == null)
            {
                return null;
            }

            // Returns early only when the acknowledgement state is known and either the platform
            // is not Android or the purchase is already acknowledged; a null state on any platform
            // falls through to finalizing.
            if (recentSubscription.IsAcknowledged != null)
            {
                if (DeviceInfo.Platform != DevicePlatform.Android || recentSubscription.IsAcknowledged.Value)
                    // only Android needs to acknowledge
                {
                    return recentSubscription;
                }
            }

            // Acknowledge purchase for subscriptions and non-consumables
            try
            {
                // A failed acknowledgement is only logged, and the purchase is still returned as
                // restored.
                await CrossInAppBilling.Current.FinalizePurchaseAsync(recentSubscription.PurchaseToken!);
            }
            catch (Exception ex)
            {
                LocalEnv.Instance.Log.Error("Unable to acknowledge purchase: " + ex.ToString());
            }

            return recentSubscription;
        }
        catch (Exception ex)
        {
            var logger = LocalEnv.Instance.Log;
            logger.Error("Issue connecting: " + ex);
            Analytics.TrackEvent(trackEvent + "-Restore", new Dictionary<string, string>
            {
                { "purchase", "failed: error" }
            });
            return null;
        }
        finally
        {
            await CrossInAppBilling.Current.DisconnectAsync();
        }
    }

    /// <summary>
    /// Maps a billing error code to a user-facing message. UserCancelled leaves the message empty,
    /// and codes without their own case, such as GeneralError, get the generic retry text.
    /// </summary>
    public string GetMessagesThrowExceptionFromStatusCode(InAppBillingPurchaseException? purchaseEx)
    {
        var message = string.Empty;
        switch (purchaseEx.PurchaseError)
        {
            case PurchaseError.AppStoreUnavailable:
                message = "Currently the app store seems to be unavailable. Try again later.";
                break;
            case PurchaseError.BillingUnavailable:
                message = "Billing seems to be unavailable, please try again later.";
                break;
            case PurchaseError.PaymentInvalid:
                message = "Payment seems to be invalid, please try again.";
                break;
            case PurchaseError.PaymentNotAllowed:
                message = "Payment does not seem to be enabled/allowed, please try again.";
                break;
            case PurchaseError.UserCancelled:
                break;
            default:
                message = "Something has gone wrong, please try again.";
                break;
        }

        return message;
    }

    public bool IsTrialAvailable()
    {
        return IsTrial;
    }

    public string PeriodTrial()
    {
        return PeriodIsTrial;
    }

    /// <summary>
    /// Copies the product source result into a new list that the pricing step then fills in; any
    /// source exception is logged and reported as null.
    /// </summary>
    private async ValueTask<List<ProductModel>?> GetProductsFromBack()
    {
        try
        {
            return new List<ProductModel>(await _productSource.Get(0, true));
        }
        catch (Exception e)
        {
            LocalEnv.Instance.Log.Error($"Error in get products in shop: {e}");
            return null;
        }
    }

    /// <summary>
    /// Uses one billing connection for the whole loop, and products with no matching store info
    /// keep their existing fields, including IsBusy. The trial calculations run only after every
    /// product is processed, so an exception mid-loop leaves IsTrial and PeriodIsTrial as the
    /// previous load set them.
    /// </summary>
    private async ValueTask<List<ProductModel>?> GetPricesSubscriptionAsync(List<ProductModel>? products)
    {
        try
        {
            await CrossInAppBilling.Current.ConnectAsync();
            foreach (var product in products)
            {
                var productInfo = (await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.Subscription,
                    product.ProductId)).ToList();
                var productPrice = productInfo.FirstOrDefault(i => i.ProductId == product.ProductId);

                if (productPrice is { })
                {
                    product.Price = productPrice.LocalizedPrice;
                    // PriceText wraps the full store price in a period template, while
                    // PricePerMonth divides multi-month prices by their month count and puts the
                    // result in the Month template.
                    product.PriceText = SetMonthTextInPrice(product.ProductId, productPrice.LocalizedPrice);
                    var pricePerMonth = CalculatePriceWithDiscountByMount(product.ProductId, productPrice);
                    product.PricePerMonth = string.Format(i18n.Translate.Text("Month"), pricePerMonth);
                    product.FreeTrial = CalculateFreeTrialByOs(productPrice);
                    product.PeriodFreeTrial = CalculatePeriodFreeTrialByOs(productPrice);
                    product.IsBusy = false;
                }
            }
            CalculateIsFreeTrial(products);
            CalculatePeriodFreeTrial(products);
            return products;
        }
        catch (Exception e)
        {
            Crashes.TrackError(e, new Dictionary<string, string> { { "Error", "Error in get price: " + e.Message } });
            return products;
        }
        finally
        {
            await CrossInAppBilling.Current.DisconnectAsync();
        }
    }

    /// <summary>
    /// Chooses a localized period template by product id. Ids outside the list that contain
    /// annual_promo also use the Annual template, and any other id, or a null id, returns the price
    /// unchanged.
    /// </summary>
    private static string SetMonthTextInPrice(string? productId, string? price)
    {
        if (productId == null)
        {
            return price;
        }

        return productId switch
        {
            "sub_annual" => string.Format(i18n.Translate.Text("Annual"), price),
            "sub_annual_promo" => string.Format(i18n.Translate.Text("Annual"), price),
            "sub_semiannual" => string.Format(i18n.Translate.Text("Semiannual"), price),
            "sub_trimesterly" => string.Format(i18n.Translate.Text("Quarterly"), price),
            "sub_month" => string.Format(i18n.Translate.Text("Month"), price),
            "sub_month_low" => string.Format(i18n.Translate.Text("Month"), price),
            "sub_month_high" => string.Format(i18n.Translate.Text("Month"), price),
            _ => productId.Contains("annual_promo") ? string.Format(i18n.Translate.Text("Annual"), price) : price,
        };
    }

    /// <summary>
    /// Only these four exact ids are divided, by 12, 6 or 3. Monthly ids and unlisted ones return
    /// the store price as-is, including other annual_promo variants that SetMonthTextInPrice treats
    /// as annual. For example, a sub_semiannual price of 59.94 becomes 9.99.
    /// </summary>
    private static string CalculatePriceWithDiscountByMount(string productId, InAppBillingProduct? product)
    {
        return productId switch
        {
            "sub_annual" => ConverterPricePerMonth(product, months: 12),
            "sub_annual_promo" => ConverterPricePerMonth(product, months: 12),
            "sub_semiannual" => ConverterPricePerMonth(product, months: 6),
            "sub_trimesterly" => ConverterPricePerMonth(product, months: 3),
            _ => product.LocalizedPrice
        };
    }

    /// <summary>
    /// A FormatException from an unreadable price or an unknown currency code falls back to the
    /// undivided localized price, so the per-month text then shows the full amount.
    /// </summary>
    private static string ConverterPricePerMonth(InAppBillingProduct product, int months)
    {
        try
        {
            return SplitAmountByMounts(product.LocalizedPrice, product.CurrencyCode, months);
        }
        catch (FormatException ex)
        {
            LocalEnv.Instance.Log.Error("Error in ConverterPricePerMonth: " + ex.Message);
            return product.LocalizedPrice;
        }
    }

    /// <summary>
    /// Example: "$119.88" cleans to 119.88, which is parsed with the invariant culture and divided
    /// as 119.88 / 12 = 9.99 before being formatted for the currency.
    /// </summary>
    private static string SplitAmountByMounts(string amount, string currencyCode, int months)
    {
        if (months <= 0)
        {
            throw new ArgumentException("The number of months must be greater than zero.");
        }

        if (!decimal.TryParse(RemoveSymbolAndSpacers(amount), NumberStyles.Any, CultureInfo.InvariantCulture, out var amountDecimal))
        {
            throw new FormatException("The amount is not in a valid format.");
        }

        var amountSplit = amountDecimal / months;

        return AddFormatAmountWithCurrency(amountSplit, currencyCode);
    }

    /// <summary>
    /// Strips every character except digits, dots and commas, then treats whichever separator
    /// appears last as the decimal mark and drops the other. Example: "1.234,56 €" becomes
    /// 1.234,56; its last comma (index 5) follows its last dot (index 1), so the dots go and the
    /// comma becomes a dot, giving 1234.56. With "$1,234.56" the commas are removed instead. A lone
    /// comma, as in 1,234, is read as a decimal mark, giving 1.234.
    /// </summary>
    private static string RemoveSymbolAndSpacers(string amount)
    {
        var cleanedAmount = Regex.Replace(amount, @"[^\d.,]", "").Trim();
        var lastComma = cleanedAmount.LastIndexOf(',');
        var lastDot = cleanedAmount.LastIndexOf('.');

        if (lastComma > lastDot)
        {
            cleanedAmount = cleanedAmount.Replace(".", "");
            cleanedAmount = cleanedAmount.Replace(",", ".");
        }
        else
        {
            cleanedAmount = cleanedAmount.Replace(",", "");
        }

        return cleanedAmount;
    }

    /// <summary>
    /// Formats with two decimals and the group separator of the culture found for the currency.
    /// CurrencyPositivePattern 0 and 2 put the symbol first, so it is prefixed with no space; the
    /// other patterns get a space and a trailing symbol, as in 9,99 €.
    /// </summary>
    private static string AddFormatAmountWithCurrency(decimal amountSplit, string currencyCode)
    {
        var (regionInfo, culture) = GetRegionInfoByCurrencyCode(currencyCode);

        var numberFormat = culture.NumberFormat;
        var isSymbolLeft = numberFormat.CurrencyPositivePattern is 0 or 2;

        var separatorDecimal = amountSplit.ToString("N2", numberFormat);

        return isSymbolLeft ? $"{regionInfo.CurrencySymbol}{separatorDecimal}" : $"{separatorDecimal} {regionInfo.CurrencySymbol}";
    }

    /// <summary>
    /// Scans all specific cultures on each call and returns the first whose region uses the ISO
    /// currency code, so the symbol and number format come from that culture. No match throws a
    /// FormatException, which ConverterPricePerMonth catches.
    /// </summary>
    private static (RegionInfo RegionInfo, CultureInfo CultureInfo) GetRegionInfoByCurrencyCode(string currencyCode)
    {
        foreach (var culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
        {
            var regionInfo = new RegionInfo(culture.Name);
            if (regionInfo.ISOCurrencySymbol == currencyCode)
            {
                return (regionInfo, culture);
            }
        }
        throw new FormatException($"The currency code '{currencyCode}' is not valid.");
    }

    /// <summary>
    /// On Android the offer details and pricing phases are only logged, and the result is always
    /// false; platforms other than Android and iOS also return false. On iOS the product counts as
    /// having a free trial when its introductory offer's payment mode is PayAsYouGo.
    /// </summary>
    private static bool CalculateFreeTrialByOs(InAppBillingProduct? product)
    {
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            foreach (var subscriptionOfferDetail in product.AndroidExtras.SubscriptionOfferDetails)
            {
                LocalEnv.Instance.Log.Info("CalculateFreeTrialByOs: " +
                    JsonSerializer.Serialize(subscriptionOfferDetail));
                foreach (var pricingPhase in subscriptionOfferDetail.PricingPhases)
                {
                    LocalEnv.Instance.Log.Info("pricingPhase: " + JsonSerializer.Serialize(pricingPhase));
                }
            }

            return false;
        }

        if (DeviceInfo.Platform != DevicePlatform.iOS)
        {
            return false;
        }

        LocalEnv.Instance.Log.Info($"PaymentMode: {product.ProductId}, [{product.AppleExtras.IntroductoryOffer.PaymentMode}], " +
            $"NumberOfPeriods: [{product.AppleExtras.IntroductoryOffer.NumberOfPeriods}]," +
            $"ProductDiscountType: [{product.AppleExtras.IntroductoryOffer.Type}], " +
            $"SubscriptionPeriod: [{product.AppleExtras.IntroductoryOffer.SubscriptionPeriod.Unit}]," +
            $"SubscriptionPeriodNumber: [{product.AppleExtras.IntroductoryOffer.SubscriptionPeriod.NumberOfUnits}]");
        return product.AppleExtras.IntroductoryOffer.PaymentMode == PaymentMode.PayAsYouGo;
    }

    /// <summary>
    /// Android always reports "3" without reading the product, iOS uses the introductory offer's
    /// period count as text, and other platforms return null.
    /// </summary>
    private static string CalculatePeriodFreeTrialByOs(InAppBillingProduct product)
    {
        string periodFreeTrial = null;
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            return "3";
        }
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            periodFreeTrial = product.AppleExtras.IntroductoryOffer.NumberOfPeriods.ToString();
        }
        return periodFreeTrial;
    }

    /// <summary>
    /// IsTrial becomes true only when every visible product has FreeTrial set. For example, 3
    /// visible products with 2 trials give false; with no visible products both counts are 0, so
    /// the result is true.
    /// </summary>
    private void CalculateIsFreeTrial(IEnumerable<ProductModel> products)
    {
        var productList = products.ToList();
        var productVisibleList = productList.FindAll(i => i.IsVisible);
        var trialAvailableList = productVisibleList.FindAll(i => i.FreeTrial);
        LocalEnv.Instance.Log.Info($"productList: {productList.Count}, " +
                                   $"productVisibleList: {productVisibleList.Count}, " +
                                   $"trialAvailableList: {trialAvailableList.Count}");
        IsTrial = trialAvailableList.Count == productVisibleList.Count;
    }

    /// <summary>
    /// Takes the period from the first product in list order with a non-blank PeriodFreeTrial,
    /// whether or not that product is visible or has FreeTrial set.
    /// </summary>
    private void CalculatePeriodFreeTrial(IEnumerable<ProductModel> products)
    {
        var trialProduct = products.FindFirst(i => !string.IsNullOrWhiteSpace(i.PeriodFreeTrial));
        PeriodIsTrial = trialProduct.PeriodFreeTrial;
    }
}
