/*
 * Drives a subscription paywall page. On a fresh navigation it reuses the subscription products
 * cached in LocalEnv, or fetches them from the billing service until the visible ones carry
 * prices. It then filters each product's promotions by user language and remote config, preselects
 * a plan according to the paywall type, and builds the call-to-action text. Buying or restoring
 * goes through the billing service, records the purchase with the purchase service, and then
 * FinishPurchase marks the user premium, logs analytics events and opens the success page.
 * AllSubscriptionsList and SubscriptionsList hold the same ProductModel instances, so the Selected
 * flag on those shared objects is the selection that purchase and button text read. Commands that
 * need products return early until loading has filled AllSubscriptionsList.
 */
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using Plugin.InAppBilling;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using velvivan.Constants.Enums;
using velvivan.Libraries.Log;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using velvivan.Libraries.Services.Purchase;
using velvivan.Libraries.Session;
using velvivan.Models.Cards;
using velvivan.Models.Product;
using velvivan.Models.Promotions;
using velvivan.Models.Purchases;
using velvivan.Models.User;
using velvivan.Utils;
using i18n = velvivan.Libraries.i18n;

namespace velvivan.ViewModels.Purchases
{
    public class SubscriptionPackPageViewModel : ViewModelBase
    {
        #region -- Services --
        private readonly IApplicableUserSource _applicableUserSource;
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
        private readonly IInAppBillingService _inAppBillingService;
        private readonly IPurchaseService _purchaseService;
        #endregion

        #region -- Private attributes --

        /// <summary>
        /// Captured from the session when the view model is built and may be null; every null check
        /// on RemoteConfig below exists for that case.
        /// </summary>
        private RemoteConfigModel remoteConfig = LocalEnv.Instance.CurrentSession.RemoteConfig;
        /// <summary>
        /// Falls back to Original when the session has no remote config;
        /// UpdateFromRemoteConfiguration overwrites it once products are initialised.
        /// </summary>
        private SubscriptionTypeEnum paywallType = LocalEnv.Instance.CurrentSession.RemoteConfig?.PaywallType ?? SubscriptionTypeEnum.Original;

        #endregion

        #region -- Public properties --

        public RemoteConfigModel RemoteConfig
        {
            get => remoteConfig;
            set
            {
                if (Equals(remoteConfig, value))
                {
                    return;
                }

                remoteConfig = value;
                OnPropertyChanged(nameof(RemoteConfig));
            }
        }

        public SubscriptionTypeEnum PaywallType
        {
            get => paywallType;
            set
            {
                if (paywallType == value)
                {
                    return;
                }

                paywallType = value;
                OnPropertyChanged(nameof(PaywallType));
            }
        }

        /// <summary>
        /// Every subscription-type product, hidden ones included; its items' Selected flags decide
        /// what SubscriptionCommandExecute buys and what CalculatePackButtonText shows.
        /// </summary>
        private List<ProductModel> allSubscriptionsList;
        private List<ProductModel> AllSubscriptionsList
        {
            get => allSubscriptionsList;

            set
            {
                if (Equals(allSubscriptionsList, value))
                {
                    return;
                }

                allSubscriptionsList = value;
                OnPropertyChanged(nameof(AllSubscriptionsList));
            }
        }

        private CardModel cardSelected;
        public CardModel CardSelected
        {
            get => cardSelected;
            set
            {
                if (Equals(cardSelected, value))
                {
                    return;
                }

                cardSelected = value;
                OnPropertyChanged(nameof(CardSelected));
            }
        }

        /// <summary>
        /// Only the products with IsVisible set, drawn from the same objects as
        /// AllSubscriptionsList, so a flag set through either list shows in both.
        /// </summary>
        private List<ProductModel> subscriptionsList;
        public List<ProductModel> SubscriptionsList
        {
            get => subscriptionsList;
            set
            {
                if (Equals(subscriptionsList, value))
                {
                    return;
                }

                subscriptionsList = value;
                OnPropertyChanged(nameof(SubscriptionsList));
            }
        }

        /// <summary>
        /// Filled by CalculateCharity with the products whose GroupId is "month".
        /// </summary>
        private List<ProductModel> subscriptionsListCharity;
        public List<ProductModel> SubscriptionsListCharity
        {
            get => subscriptionsListCharity;
            set
            {
                if (Equals(subscriptionsListCharity, value))
                {
                    return;
                }

                subscriptionsListCharity = value;
                OnPropertyChanged(nameof(SubscriptionsListCharity));
            }
        }

        /// <summary>
        /// Set only by CalculatePromoPaywall, to the card's base product.
        /// </summary>
        private ProductModel productDiscount;
        public ProductModel ProductDiscount
        {
            get => productDiscount;
            set
            {
                if (Equals(productDiscount, value))
                {
                    return;
                }

                productDiscount = value;
                OnPropertyChanged(nameof(ProductDiscount));
            }
        }

        /// <summary>
        /// Mirrors the chosen product for binding; purchasing looks up the Selected flag in
        /// AllSubscriptionsList instead of reading this property.
        /// </summary>
        private ProductModel productSelected;
        public ProductModel ProductSelected
        {
            get => productSelected;
            set
            {
                if (Equals(productSelected, value))
                {
                    return;
                }

                productSelected = value;
                OnPropertyChanged(nameof(ProductSelected));
            }
        }

        /// <summary>
        /// Set from the billing service after a fresh product fetch; the cached path in LoadPage
        /// leaves it at its previous value.
        /// </summary>
        private bool isFreeTrialPage;
        public bool IsFreeTrialPage
        {
            get => isFreeTrialPage;
            set
            {
                if (isFreeTrialPage == value)
                {
                    return;
                }

                isFreeTrialPage = value;
                OnPropertyChanged(nameof(IsFreeTrialPage));
            }
        }

        private bool isFromOnboarding;
        /// <summary>
        /// True when the page was opened with the "OnBoardingPage" parameter; it makes Close reset
        /// to the main page instead of going back.
        /// </summary>
        public bool IsFromOnboarding
        {
            get => isFromOnboarding;
            set
            {
                if (isFromOnboarding == value)
                {
                    return;
                }

                isFromOnboarding = value;
                OnPropertyChanged(nameof(IsFromOnboarding));
            }
        }

        private bool isLoadPage;
        /// <summary>
        /// True only while LoadPage waits on GetProducts.
        /// </summary>
        public bool IsLoadPage
        {
            get => isLoadPage;
            set
            {
                if (isLoadPage == value)
                {
                    return;
                }

                isLoadPage = value;
                OnPropertyChanged(nameof(IsLoadPage));
            }
        }

        private bool isPaywallPromo;
        public bool IsPaywallPromo
        {
            get => isPaywallPromo;
            set
            {
                if (isPaywallPromo == value)
                {
                    return;
                }

                isPaywallPromo = value;
                OnPropertyChanged(nameof(IsPaywallPromo));
            }
        }

        private bool isSubscriptionPackSelected;
        /// <summary>
        /// Set to true at the end of InitPageConfiguration, once a default plan has been flagged.
        /// </summary>
        public bool IsSubscriptionPackSelected
        {
            get => isSubscriptionPackSelected;

            set
            {
                if (isSubscriptionPackSelected == value)
                {
                    return;
                }

                isSubscriptionPackSelected = value;
                OnPropertyChanged(nameof(IsSubscriptionPackSelected));
            }
        }

        private string packButtonText;
        /// <summary>
        /// StartSubscription template filled with the selected product's title by
        /// CalculatePackButtonText.
        /// </summary>
        public string PackButtonText
        {
            get => packButtonText;
            set
            {
                if (string.Equals(packButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }

                packButtonText = value;
                OnPropertyChanged(nameof(PackButtonText));
            }
        }

        private string termsByStore;
        /// <summary>
        /// Computed once in the constructor, because the store name depends only on the device
        /// platform.
        /// </summary>
        public string TermsByStore
        {
            get => termsByStore;
            set
            {
                if (string.Equals(termsByStore, value, StringComparison.Ordinal))
                {
                    return;
                }

                termsByStore = value;
                OnPropertyChanged(nameof(TermsByStore));
            }
        }

        private DelegateCommand closeCommand;
        public DelegateCommand CloseCommand
        {
            get => closeCommand;
            set
            {
                if (Equals(closeCommand, value))
                {
                    return;
                }

                closeCommand = value;
                OnPropertyChanged(nameof(CloseCommand));
            }
        }

        private DelegateCommand otherPlansCommand;
        public DelegateCommand OtherPlansCommand
        {
            get => otherPlansCommand;
            set
            {
                if (Equals(otherPlansCommand, value))
                {
                    return;
                }

                otherPlansCommand = value;
                OnPropertyChanged(nameof(OtherPlansCommand));
            }
        }

        public DelegateCommand PoliciesAndPrivacyCommand { get; }

        private DelegateCommand restoreCommand;
        public DelegateCommand RestoreCommand
        {
            get => restoreCommand;
            set
            {
                if (Equals(restoreCommand, value))
                {
                    return;
                }

                restoreCommand = value;
                OnPropertyChanged(nameof(RestoreCommand));
            }
        }

        private DelegateCommand showHowFreeTrialWorksCommand;
        public DelegateCommand ShowHowFreeTrialWorksCommand
        {
            get => showHowFreeTrialWorksCommand;
            set
            {
                if (Equals(showHowFreeTrialWorksCommand, value))
                {
                    return;
                }

                showHowFreeTrialWorksCommand = value;
                OnPropertyChanged(nameof(ShowHowFreeTrialWorksCommand));
            }
        }

        private DelegateCommand subscriptionCommand;
        public DelegateCommand SubscriptionCommand
        {
            get => subscriptionCommand;
            set
            {
                if (Equals(subscriptionCommand, value))
                {
                    return;
                }

                subscriptionCommand = value;
                OnPropertyChanged(nameof(SubscriptionCommand));
            }
        }

        public DelegateCommand TermsAndUseCommand { get; }

        private DelegateCommand<ProductModel> subscriptionPackSelectedCommand;
        public DelegateCommand<ProductModel> SubscriptionPackSelectedCommand
        {
            get => subscriptionPackSelectedCommand;
            set
            {
                if (Equals(subscriptionPackSelectedCommand, value))
                {
                    return;
                }

                subscriptionPackSelectedCommand = value;
                OnPropertyChanged(nameof(SubscriptionPackSelectedCommand));
            }
        }
        #endregion

        #region -- Constructor --

        public SubscriptionPackPageViewModel(
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            IPopupService popupService,
            IUserSource userSource,
            IApplicableUserSource applicableUserSource,
            IFirebaseAnalyticsService firebaseAnalyticsService,
            IInAppBillingService inAppBillingService,
            IPurchaseService purchaseService) 
        : base(navigationService, eventAggregator, popupService, userSource)
        {
            _applicableUserSource = applicableUserSource;
            _firebaseAnalyticsService = firebaseAnalyticsService;
            _inAppBillingService = inAppBillingService;
            _purchaseService = purchaseService;

            // Each async command is wrapped in a lambda so DelegateCommand, which takes a plain
            // Action, can start the awaited work.
            CloseCommand = new DelegateCommand(async () => await CloseCommandExecute());
            RestoreCommand = new DelegateCommand(async () => await RestoreCommandExecute());
            ShowHowFreeTrialWorksCommand = new DelegateCommand(async () => await ShowHowFreeTrialWorksAction());
            SubscriptionCommand = new DelegateCommand(async () => await SubscriptionCommandExecute());
            SubscriptionPackSelectedCommand = new DelegateCommand<ProductModel>(SubscriptionPackSelectedCommandExecute);
            OtherPlansCommand = new DelegateCommand(async () => await OtherPlansAction());
            // Both URLs come from translation keys, so the opened page follows the current
            // language.
            PoliciesAndPrivacyCommand = new DelegateCommand(async () => await NavigationUtil.OpenBrowser(i18n.Translate.Text("PoliciesAndPrivacyUrl")));
            TermsAndUseCommand = new DelegateCommand(async () => await NavigationUtil.OpenBrowser(i18n.Translate.Text("TermsAndUseUrl")));
            TermsByStore = CalculateTermsByStore();

        }

        #endregion

        #region -- Overrides --

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Switches the status bar style to dark every time the page appears, not only on first
            // navigation.
            AppStyleStatusHelper.Change(EventAggregator, AppStyle.Dark);
        }

        /// <summary>
        /// async void because the override returns void; each navigation mode below awaits its own
        /// loading.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            NavigationMode navigationMode = parameters.GetNavigationMode();

            switch (navigationMode)
            {
                case NavigationMode.New:

                    // Only the presence of the key matters; its value is ignored.
                    IsFromOnboarding = parameters.ContainsKey("OnBoardingPage");

                    if (parameters.ContainsKey("CardObject"))
                    {
                        CardSelected = parameters.GetValue<CardModel>("CardObject");
                    }

                    // Products must be loaded before the promotion call below, which does not wait
                    // on the user's response.
                    await LoadPage();

                    // The applicability request is sent only for the special paywall.
                    if ((RemoteConfig?.IsSpecialPaywall ?? false))
                    {
                        await SendApplicableUserPromotion();
                    }

                    break;

                case NavigationMode.Back:

                    // Returning from another page, for example OthersPlansPage, may carry a
                    // purchase request to complete here.
                    await ReloadPage(parameters);

                    break;
            }
        }

        private async Task LoadPage()
        {
            // Reuses the list that an earlier GetProducts call cached in LocalEnv.
            AllSubscriptionsList = LocalEnv.Instance.PackSubscriptions;

            // The cache counts only if at least one product has a price; e.g. a cached list whose
            // prices are all null falls through to a fresh fetch.
            if (AllSubscriptionsList != null && AllSubscriptionsList.Any(x => x.Price != null))
            {
                // Clears flags left by an earlier visit, because the cached objects are shared
                // across page instances.
                AllSubscriptionsList.ForEach(x => { x.Selected = false; });

                SubscriptionsList = AllSubscriptionsList.FindAll(product =>
                {
                    return product.IsVisible;
                });

                await InitPageConfiguration();
                // On this path promotions are filtered after the page is configured; GetProducts
                // filters them before building the lists.
                AllSubscriptionsList = UpdateProductPromotions(AllSubscriptionsList, RemoteConfig);
                return;
            }

            IsLoadPage = true;
            await GetProducts();
            IsLoadPage = false;
        }

        private async Task ReloadPage(INavigationParameters parameters)
        {
            // Both keys are needed; without them even the charity reselection below is skipped.
            if (!parameters.ContainsKey("Purchase") || !parameters.ContainsKey("Object"))
            {
                return;
            }

            bool fromPurchase = parameters.GetValue<bool>("Purchase");
            ProductModel productModel = parameters.GetValue<ProductModel>("Object");

            // Buys the product the other page passed back, through the same path as the subscribe
            // button.
            if (fromPurchase && productModel != null)
            {
                await RunSafe(SubscriptionActionAsync(productModel), true, "", false);
            }

            // The list object was handed to OthersPlansPage with its Selected flags, so charity
            // mode puts the selection back on the monthly product.
            if (PaywallType == SubscriptionTypeEnum.Charity && AllSubscriptionsList != null)
            {
                AllSubscriptionsList.ForEach(x => { x.Selected = x.ProductId == "sub_month"; });
                ProductSelected = AllSubscriptionsList.Find(x => x.Selected);
            }
        }
        /// <summary>
        /// Copies the paywall type from RemoteConfig into the session's remote config, creating one
        /// if the session has none, so later readers of the session see the same type.
        /// </summary>
        private void UpdateFromRemoteConfiguration()
        {
            try
            {
                // With no remote config, PaywallType keeps its initial value.
                if (RemoteConfig == null)
                {
                    return;
                }

                PaywallType = RemoteConfig.PaywallType;

                if (LocalEnv.Instance.CurrentSession.RemoteConfig == null)
                {
                    LocalEnv.Instance.CurrentSession.RemoteConfig = new RemoteConfigModel()
                    {
                        PaywallType = PaywallType
                    };
                }
                else
                {
                    LocalEnv.Instance.CurrentSession.RemoteConfig.PaywallType = PaywallType;
                }
            }
            catch (Exception e)
            {
                // Failures are reported and logged but not rethrown, so page configuration
                // continues with the current PaywallType.
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error($"Error in get remote config");
            }
        }

        private async Task GetProducts()
        {
            // Premium users skip loading entirely, so AllSubscriptionsList stays null and the
            // subscribe and restore commands return at their null checks.
            UserModel currentUser = User;

            if (currentUser != null && currentUser.Premium)
            {
                return;
            }

            bool hasProducts = false;

            // Repeats the shop request until it yields acceptable prices or returns null.
            while (!hasProducts)
            {
                // Load our products from the in-app billing service
                List<ProductModel> productsInShop = await _inAppBillingService.GetShopProductList();
                // Spaces out repeated billing requests by 250 ms.
                await Task.Delay(250);

                // A null shop list ends the method without filling the lists or configuring the
                // page.
                if (productsInShop is null)
                {
                    return;
                }

                // Filters promotions before the lists are built from these same objects.
                productsInShop = UpdateProductPromotions(productsInShop, RemoteConfig);

                // Check if the visible subscriptions has prices
                bool subscriptionsHasPriceForDeviceStore = productsInShop
                    .FindAll(product => product.ProductType == ProductTypeEnum.Subscription && product.IsVisible)
                    .Any(x => x.Price == null);

                // The flag above is true when any visible subscription lacks a price. The result
                // is accepted when none are missing or when running off a physical device. E.g. on
                // a phone with one visible plan priced null, the loop asks again.
                if (!subscriptionsHasPriceForDeviceStore || DeviceInfo.DeviceType != DeviceType.Physical)
                {
                    // Non-subscription products are dropped; hidden subscriptions stay in the full
                    // list but not in the visible one.
                    List<ProductModel> subscriptionList = productsInShop.FindAll(product => product.ProductType == ProductTypeEnum.Subscription);
                    AllSubscriptionsList = new List<ProductModel>(subscriptionList);

                    SubscriptionsList = new List<ProductModel>(
                        subscriptionList.FindAll(product => product.IsVisible));

                    hasProducts = true;
                    // Caches the list so the next LoadPage can skip the billing request.
                    LocalEnv.Instance.PackSubscriptions = AllSubscriptionsList;
                }
            }

            // Reached only after products were accepted; a null shop list returns above first.
            IsFreeTrialPage = _inAppBillingService.IsTrialAvailable();
            await InitPageConfiguration();
        }

        /// <summary>
        /// Mutates the given products in place and returns the same list.
        /// </summary>
        private List<ProductModel> UpdateProductPromotions(List<ProductModel> productsInShop, RemoteConfigModel remoteConfig)
        {
            // Without remote config or a user, promotions are left as they are.
            if (remoteConfig == null || User == null)
            {
                return productsInShop;
            }

            foreach (var productModel in productsInShop)
            {
                // Users whose language is not "es" lose every promotion, so the filter below runs
                // on an empty list.
                if(User.Language != "es")
                {
                    productModel.ProductPromotion = new List<ProductPromotionModel>();
                }

                // Ungrouped promotions always survive; grouped ones survive only as "spain" on the
                // special paywall. E.g. special paywall: "spain" kept, any other group dropped;
                // otherwise the second test matches null again, so only ungrouped remain. A null
                // ProductPromotion stays null.
                productModel.ProductPromotion = productModel.ProductPromotion
                                                            ?.Where(x => x.GroupId == null || x.GroupId == (remoteConfig.IsSpecialPaywall ? "spain" : null))
                                                            .ToList();
            }

            return productsInShop;
        }

        private async Task InitPageConfiguration()
        {
            // A null visible list means no products were loaded, so nothing is selected or
            // labelled.
            if (SubscriptionsList == null)
            {
                return;
            }

            // Runs first, because the selection rules below depend on PaywallType.
            UpdateFromRemoteConfiguration();

            SubscriptionsList.ForEach(x => { x.Selected = false; });
            // The first visible product is the default selection.
            SubscriptionsList.First().Selected = true;

            // Every type other than Original and Charity preselects the annual plan; if
            // "sub_annual" is missing, ProductSelected becomes null and the first product keeps
            // its flag.
            if (PaywallType != SubscriptionTypeEnum.Original
                && PaywallType != SubscriptionTypeEnum.Charity)
            {
                // Preselect the annual
                ProductSelected = SubscriptionsList.Find(x => x.ProductId == "sub_annual");
                if (ProductSelected != null)
                {
                    SubscriptionsList.ForEach(x => { x.Selected = x == ProductSelected; });
                }
            }

            if (PaywallType == SubscriptionTypeEnum.Charity)
            {
                // Charity overrides the earlier choice by selecting "sub_month" across the full
                // list.
                CalculateCharity();
            }

            IsSubscriptionPackSelected = true;

            // Runs after all selection changes, so the text names the product finally flagged.
            CalculatePackButtonText();

            await Task.Delay(250);
        }

        private async Task SendApplicableUserPromotion()
        {
            try
            {
                // The result is discarded; only the request itself matters here, and failures are
                // logged without stopping the page.
                await _applicableUserSource.IsApplicableAsync();
            }
            catch (Exception e)
            {
                LocalEnv.Instance.Log.Error($"Exception in SendApplicableUserPromotion: {e.Message}");
            }
        }

        #endregion

        #region -- Executions --

        private async Task SubscriptionCommandExecute()
        {
            // Before products load, the button does nothing and shows no message.
            if (AllSubscriptionsList == null)
            {
                return;
            }

            // Anything short of full internet access, such as a local-only or constrained link, is
            // refused.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await DisplayAlertPopup("", i18n.Translate.Text("NoInternetConnection"));
                return;
            }

            // Reads the Selected flag on the full list rather than ProductSelected, so a hidden
            // product chosen elsewhere can still be bought.
            ProductModel selectedSubPeriodProduct = AllSubscriptionsList.Find(x => x.Selected);
            if (selectedSubPeriodProduct is null)
            {
                // Need to select any option
                await DisplayAlertPopup("", i18n.Translate.Text("SelectSubscriptionPack"));
                return;
            }

            await RunSafe(SubscriptionActionAsync(selectedSubPeriodProduct), true, "", false);
        }

        private async Task SubscriptionActionAsync(ProductModel subscription)
        {
            // Without a product id there is nothing to buy, so a generic request error is shown.
            if (subscription.ProductId == null)
            {
                await DisplayAlertPopup("", i18n.Translate.Text("ErrorInRequest"));
                return;
            }

            InAppBillingPurchase purchase = null;

            try
            {
                purchase = await _inAppBillingService.PurchaseSubscriptionAsync(subscription.ProductId, "SubscriptionAction");
                // A null purchase from the billing service ends silently, with nothing recorded.
                if (purchase == null)
                {
                    return;
                }

                // Spanish-language users are posted as SpecialPromo or Promo, depending on the
                // special paywall; e.g. language "en" with PaywallType Charity posts Charity
                // instead.
                SubscriptionTypeEnum paywallTypeToPost = RemoteConfig?.IsSpecialPaywall ?? false
                                                         ? SubscriptionTypeEnum.SpecialPromo
                                                         : SubscriptionTypeEnum.Promo;

                paywallTypeToPost = User?.Language == "es" ? paywallTypeToPost : PaywallType;


                // FinishPurchase runs only when the purchase service reports success; on false the
                // user stays on the page with no message.
                bool patchPurchase = await PostPurchase(subscription.ProductId,
                         paywallTypeToPost,
                         purchase.PurchaseToken, subscription.Price);

                if (patchPurchase)
                {
                    await FinishPurchase(subscription);
                }

                return;
            }
            catch (InAppBillingPurchaseException ex)
            {
                // Reports the user id (0 when none), product, price and token, empty if the
                // purchase never returned one.
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    {"User", $"{User?.Id ?? 0}"},
                    {"ProductId", subscription.ProductId ?? "" },
                    {"Price", subscription.Price ?? "" },
                    {"Token", purchase?.PurchaseToken ?? "" }
                });

                // Billing exceptions are turned into a readable message by the billing service.
                await DisplayAlertPopup(
                    "Uh Oh!",
                    _inAppBillingService.GetMessagesThrowExceptionFromStatusCode(ex)
                );
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    {"User", $"{User?.Id ?? 0}"},
                    {"ProductId", subscription.ProductId ?? "" },
                    {"Price", subscription.Price ?? "" },
                    {"Token", purchase?.PurchaseToken ?? "" }
                });

                await DisplayAlertPopup(
                    "Uh Oh!",
                    "Looks like something has gone wrong, please try again. Code: " + ex.Message
                );
            }
        }

        private async Task RestoreCommandExecute()
        {
            // Unlike subscribing, restoring before products load shows an error.
            if (AllSubscriptionsList == null)
            {
                await DisplayAlertPopup("", i18n.Translate.Text("ErrorInRequest"));
                return;
            }

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await DisplayAlertPopup("", i18n.Translate.Text("NoInternetConnection"));
                return;
            }

            try
            {
                // False means no subscription was restored, which the popup reports to the user.
                bool isPremium = await RestoreAndUpdatePurchase();

                if (!isPremium)
                {
                    await DisplayAlertPopup("", i18n.Translate.Text("NoFindPremium"));
                }
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                await DisplayAlertPopup(
                    "Uh Oh!",
                    _inAppBillingService.GetMessagesThrowExceptionFromStatusCode(purchaseEx)
                );
            }
            catch (Exception ex)
            {
                // We have run into an error. 
                await DisplayAlertPopup(
                    "Uh Oh!",
                    "Looks like something has gone wrong, please try again. Code: " + ex.Message
                );
            }
        }

        private async Task ShowHowFreeTrialWorksAction()
        {
            await Task.Delay(500);
        }

        /// <summary>
        /// Asks the billing service to restore each subscription in turn, recording and finishing
        /// each one it returns.
        /// </summary>
        private async Task<bool> RestoreAndUpdatePurchase()
        {
            if (AllSubscriptionsList == null)
            {
                await DisplayAlertPopup("", i18n.Translate.Text("ErrorInRequest"));
                return false;
            }

            bool isPremium = false;

            foreach (var subscription in AllSubscriptionsList)
            {
                var purchase = await _inAppBillingService.RestoreSubscriptionAsync(subscription, "SubscriptionRestore");

                if (purchase != null)
                {
                    // PatchPurchase comes from the base view model and receives the purchase
                    // service explicitly.
                    bool patchPurchase = await PatchPurchase(_purchaseService, subscription, purchase.PurchaseToken);

                    if (patchPurchase)
                    {
                        await FinishPurchase(subscription);
                    }
                    else
                    {
                        await DisplayAlertPopup("", i18n.Translate.Text("ErrorInRequest"));
                    }

                    // Counts as premium even when recording failed, so the caller shows the error
                    // popup above rather than "NoFindPremium".
                    isPremium = true;
                }
            }

            return isPremium;
        }

        /// <summary>
        /// Turns any service exception into false after logging it, so callers only branch on the
        /// result.
        /// </summary>
        private async Task<bool> PostPurchase(string productId, SubscriptionTypeEnum paywallType, string token = null, string price = null)
        {
            try
            {
                return await _purchaseService.Generate(productId, token, price, paywallType);
            }
            catch (Exception e)
            {
                Logger log = LocalEnv.Instance.Log;
                log.Error($"Exception in purchase user: {LocalEnv.Instance.CurrentSession.User?.Email}," +
                                   $" productId {productId}, token: {token}, exception: {e.Message}");
                return false;
            }
        }

        private async Task FinishPurchase(ProductModel productModel)
        {
            // Runs the cache update on a worker thread: it sets premium to true, then reloads User
            // from the refreshed cache.
            await Task.Run(() =>
            {
                var cacheController = new UserCacheController();
                var params1 = new Dictionary<string, object>
                {
                    {"premium", true}
                };
                cacheController.UpdateDataAndInvalidateCache(params1, true);
                User = cacheController.GetData();
            });

            // The product id falls back to "subscription" when missing.
            var eventParams = new Dictionary<string, String>(){
                {"time", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss")},
                {"product_type", productModel.ProductId ?? "subscription"}
            };

            _firebaseAnalyticsService.LogEvent("purchase_in_app", eventParams);
            _firebaseAnalyticsService.LogEvent("user_premium");

            // Maps the paywall type to an event suffix; any type not listed, such as Promo, falls
            // back to "original".
            string partProductName = PaywallType switch
            {
                SubscriptionTypeEnum.Original => "original",
                SubscriptionTypeEnum.Annual => "annual",
                SubscriptionTypeEnum.Activities => "activities",
                SubscriptionTypeEnum.Charity => "charity",
                _ => "original"
            };

            string promotionalPaywall = RemoteConfig?.IsSpecialPaywall ?? false
                ? "special_promo"
                : "promo";

            // Spanish-language users get the promo suffix instead; e.g. "sub_annual" with language
            // "es" and no special paywall logs "sub_annual_promo".
            partProductName = User?.Language == "es" ? promotionalPaywall : partProductName;

            _firebaseAnalyticsService.LogEvent(productModel.ProductId + "_" + partProductName);

            // Navigation runs only after the cache and analytics steps above have finished.
            await NavigationService.NavigateAsync("SuccessGoPremiumPage");
        }

        private async Task CloseCommandExecute()
        {
            // The user is passed only on the back navigation; the onboarding branch sends no
            // parameters.
            NavigationParameters param = new()
            {
                { "User", User }
            };

            if (IsFromOnboarding)
            {
                // An absolute path resets the navigation stack, so onboarding users cannot go back
                // to the paywall.
                await NavigationService.NavigateAsync("/NavigationPage/MainPage");
            }
            else
            {
                await NavigationService.GoBackAsync(param);
            }
        }

        private void SubscriptionPackSelectedCommandExecute(ProductModel productModel)
        {
            if (AllSubscriptionsList is null)
            {
                return;
            }

            // Matches by ProductId, so a product from another list instance with the same id still
            // selects the shared object; at most one item per id is flagged.
            foreach (var item in AllSubscriptionsList)
            {
                item.Selected = item.ProductId == productModel.ProductId;
                // If no item matches, every flag is cleared and ProductSelected keeps its old
                // value.
                if (item.Selected)
                {
                    // Update selected subscription type (month, year, etc.)
                    ProductSelected = item;
                }
            }

            CalculatePackButtonText();
        }

        private async Task OtherPlansAction()
        {
            // Passes the full list, hidden plans included, together with the current paywall type.
            await NavigationService.NavigateAsync(
                "OthersPlansPage",
                new NavigationParameters
                {
                    { "ObjectList", AllSubscriptionsList },
                    { "Object", PaywallType }
                }
            );
        }

        #endregion

        #region -- Private methods --

        private string CalculateTermsByStore()
        {
            // The translated template carries a placeholder for the store name.
            string termsText = i18n.Translate.Text("HowSubscriptionWorks");

            try
            {
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    termsText = string.Format(termsText, "Play Store");
                }
                else if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    termsText = string.Format(termsText, "App Store");
                }
                else
                {
                    // Platforms other than Android and iOS also get the Play Store wording.
                    termsText = string.Format(termsText, "Play Store");
                }

                return termsText;
            }
            catch (Exception ex)
            {
                // If formatting throws, the unformatted template is returned.
                LocalEnv.Instance.Log.Error($"Exception in CalculateTermsByStore: {ex.Message}");
                return termsText;
            }
        }

        private void CalculatePackButtonText()
        {
            if (AllSubscriptionsList == null)
            {
                return;
            }

            // A null selection formats the template with an empty title.
            ProductModel productSelected = AllSubscriptionsList.Find(x => x.Selected);

            PackButtonText = string.Format(i18n.Translate.Text("StartSubscription"), productSelected?.Title);
        }

        private void CalculateCharity()
        {
            if (AllSubscriptionsList is null || AllSubscriptionsList.Count == 0)
            {
                return;
            }

            // The query is deferred and enumerated when the list is built below; it filters on
            // GroupId only, so the selection changes between do not alter its result.
            IEnumerable<ProductModel> charitySubscriptions = AllSubscriptionsList.Where(x => x.GroupId == "month");
            ProductSelected = AllSubscriptionsList.Find(x => x.ProductId == "sub_month");
            // Clears every flag so that only the monthly product is selected.
            AllSubscriptionsList.ForEach(x => { x.Selected = false; });
            ProductSelected.Selected = true;

            SubscriptionsListCharity = new List<ProductModel>(charitySubscriptions);
        }

        private void CalculatePromoPaywall()
        {
            if (AllSubscriptionsList == null || AllSubscriptionsList.Count == 0 || CardSelected == null)
            {
                return;
            }

            // The special paywall selects the card's base product; otherwise the card's own
            // product. ProductDiscount is the base product in both cases.
            string productSelect = (RemoteConfig?.IsSpecialPaywall ?? false)
                                ? CardSelected.ProductIdBase : CardSelected.ProductId;

            ProductSelected = AllSubscriptionsList.Find(x => x.ProductId == productSelect);
            ProductDiscount = AllSubscriptionsList.Find(x => x.ProductId == CardSelected.ProductIdBase);
            ProductSelected.Selected = true;
        }
        #endregion
    }
}
