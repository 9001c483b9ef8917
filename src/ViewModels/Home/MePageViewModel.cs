/*
 * Backs the user's own profile and settings tab. On its first appearance it loads the locally
 * stored user and fills the notification flag and the user card, and it reads the app version once
 * at construction. Its commands change the avatar, log out, restore store subscriptions, open a
 * setting option, or switch back to the first tab. The shared User comes from the base view model,
 * and the user-facing commands that act on it (avatar change and setting options) do nothing while
 * it is null.
 */
using Controls.UserDialogs.Maui;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Plugin.InAppBilling;
using System.ComponentModel;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.OptionsSettingsNavigations;
using velvivan.Libraries.Services.Purchase;
using velvivan.Libraries.Services.TabbedPages;
using velvivan.Models.Purchases;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.ViewModels.Home.Main;
using velvivan.Models.Product;

namespace velvivan.ViewModels.Home;

public partial class MePageViewModel : MainBaseViewModel
{
    #region --Attributes--
    /// <summary>
    /// Becomes true only at the end of a LoadPage run, and OnAppearing skips loading while it is
    /// true, so user data is read on the first appearance only. If LoadPage throws before the flag
    /// is set, the next appearance tries again.
    /// </summary>
    private bool isLoadPage;
    private string versionApp = string.Empty;
    
    private readonly IInAppBillingService _inAppBillingService;
    private readonly IMainPageSource _mainPageSource;
    private readonly IOptionsSettingsNavigations _optionsSettingsNavigations;
    private readonly IPurchaseService _purchaseService;
    private readonly ITabbedPageService _tabbedPageService;
    private readonly IUserSource _userSource;
    #endregion

    #region -- Bindable properties--
    /// <summary>
    /// Private, so the view cannot bind to it; it still raises change notification, but only when
    /// the value really changes.
    /// </summary>
    private bool IsLoadPage
    {
        get => isLoadPage;
        set
        {
            if (isLoadPage == value) 
                return;

            isLoadPage = value;
            OnPropertyChanged();
        }
    }


    private bool isSendNotification;

    /// <summary>
    /// To manage the notification status
    /// </summary>
    public bool IsSendNotification
    {
        get => isSendNotification;
        set
        {
            if (isSendNotification == value)
                return;

            isSendNotification = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// To manage the information point version app
    /// </summary>
    public string VersionApp
    {
        get => versionApp;
        private set
        {
            if (String.Equals(versionApp, value, StringComparison.Ordinal))
                return;

            versionApp = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Set by the page when it disappears; it ends the page's premium poll loop.
    /// </summary>
    public bool ViewIsDisappearing { get; set; }

    private bool isPremium;

    /// <summary>
    /// The user's premium state as last polled by the page
    /// </summary>
    public bool IsPremium
    {
        get => isPremium;
        set
        {
            if (isPremium == value)
                return;

            isPremium = value;
            OnPropertyChanged();
        }
    }

    private ImageSource? logoLeft;

    /// <summary>
    /// The app bar's left icon: a back arrow inside a nested section, a cancel icon otherwise
    /// </summary>
    public ImageSource? LogoLeft
    {
        get => logoLeft;
        set
        {
            if (Equals(logoLeft, value))
                return;

            logoLeft = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// To back the home page
    /// </summary>
    public DelegateCommand BackHomeCommand { get; }
    
    private DelegateCommand? changeUserAvatarCommand;
    public DelegateCommand? ChangeUserAvatarCommand
    {
        get => changeUserAvatarCommand;
        set
        {
            if (Equals(changeUserAvatarCommand, value))
                return;

            changeUserAvatarCommand = value;
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// To Logout on the app
    /// </summary>
    public DelegateCommand LogoutCommand { get; }

    private DelegateCommand? restorePurchaseCommand;

    /// <summary>
    /// To restore the the shop
    /// </summary>
    public DelegateCommand? RestorePurchaseCommand
    {
        get => restorePurchaseCommand;
        set
        {
            if (Equals(restorePurchaseCommand, value))
                return;

            restorePurchaseCommand = value;
            OnPropertyChanged();
        }
    }
    
    private DelegateCommand<object>? changeNotificationStatusCommand;

    /// <summary>
    /// To change the notification status
    /// </summary>
    public DelegateCommand<object>? ChangeNotificationStatusCommand
    {
        get => changeNotificationStatusCommand;
        set
        {
            if (Equals(changeNotificationStatusCommand, value))
                return;

            changeNotificationStatusCommand = value;
            OnPropertyChanged();
        }
    }

    private DelegateCommand<string>? optionSettingCommand;

    /// <summary>
    /// To select the setting option
    /// </summary>
    public DelegateCommand<string>? OptionSettingCommand
    {
        get => optionSettingCommand;
        set
        {
            if (Equals(optionSettingCommand, value))
                return;

            optionSettingCommand = value;
            OnPropertyChanged();
        }
    }

    #endregion

    #region -- Constructor --

    /// <summary>
    /// The user source is also handed to the base class, which exposes it as UserSource; this class
    /// keeps its own reference for the avatar and premium updates.
    /// </summary>
    public MePageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IPopupService popupService, IUserSource userSource, IInAppBillingService inAppBillingService, IMainPageSource mainPageSource, IOptionsSettingsNavigations optionsSettingsNavigations, IPurchaseService purchaseService, ITabbedPageService tabbedPageService) : base(navigationService, eventAggregator, popupService, userSource)
    {
        _inAppBillingService = inAppBillingService;
        _mainPageSource = mainPageSource;
        _optionsSettingsNavigations = optionsSettingsNavigations;
        _purchaseService = purchaseService;
        _tabbedPageService = tabbedPageService;
        _userSource = userSource;

        // The version does not depend on the user, so it is read once here rather than on each
        // appearance.
        LoadAppVersion();

        BackHomeCommand = new DelegateCommand(BackHomeAction);
        ChangeUserAvatarCommand = new DelegateCommand(async () => await ChangeUserAvatarAction());
        // Only logout is wrapped in RunSafe, so its errors go through the base helper; the other
        // commands await their actions directly, and restore catches its own exceptions.
        LogoutCommand = new DelegateCommand(async () => await RunSafe(LogoutAction()));
        RestorePurchaseCommand = new DelegateCommand(async () => await RestoreCommandExecute());
        ChangeNotificationStatusCommand = new DelegateCommand<object>(async x => await ChangeNotificationStatusAction(x));
        OptionSettingCommand = new DelegateCommand<string>(async x => await OptionSettingAction(x));
    }

    #endregion

    #region -- Overrides --

    /// <summary>
    /// The status bar style is reapplied on every appearance, while the page data is loaded only
    /// until IsLoadPage is set.
    /// </summary>
    public override async void OnAppearing()
    {
        base.OnAppearing();

        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);

        if (IsLoadPage) return;

        await RunSafe(LoadPage());
    }

    #endregion

    #region --Private Helpers--

    /// <summary>
    /// To load data page
    /// </summary>
    private async Task LoadPage(bool reload = false)
    {
        // With reload true the user is fetched again through UpdateUser; the default, which
        // OnAppearing uses, reads the locally stored user.
        User = reload
            ? await UpdateUser()
            : GetUserLocal();

        // With no user available the switch falls back to on (true).
        IsSendNotification = User?.IsSendNotifications ?? true;
        LoadStepsUserCard(User);
        IsLoadPage = true;
    }

    /// <summary>
    /// To load the app version
    /// </summary>
    private void LoadAppVersion()
    {
        // On an unknown platform VersionApp keeps its initial empty string and no version lookup
        // is made.
        if (DeviceInfo.Platform == DevicePlatform.Unknown)
            return;

        VersionApp = VersionTracking.CurrentVersion;
    }

    /// <summary>
    /// To send the user to the home page
    /// </summary>
    private void BackHomeAction()
    {
        // Tab index 0 is the first tab of the tabbed page service.
        _tabbedPageService.ChangeTab(0);
    }

    /// <summary>
    /// To change the user avatar
    /// </summary>
    private async Task ChangeUserAvatarAction()
    {
        var photo = await _mainPageSource.SelectedPhoto(PopupService);
        // A cancelled picker (null photo) or a missing user ends the action with no request sent.
        if (photo == null || User == null) 
            return;

        // The local User is replaced only when the server reports success; on failure the old
        // avatar stays.
        var resultRequest = await _userSource.UpdateUserAvatar(photo, User);
        if (!resultRequest)
            return;

        User = await UpdateUser();
    }

    /// <summary>
    /// To logout in the app
    /// </summary>
    private async Task LogoutAction()
    {
        // Navigation to the welcome page happens only when logout reports success; otherwise the
        // user stays on this page.
        var result = await UserSource.Logout();
        if (result)
            await NavigationService.NavigateAsync("./NavigationPage/WelcomePage");
    }

    /// <summary>
    /// To restore the shop subscription 
    /// </summary>
    /// <returns>Task</returns>
    private async Task RestoreCommandExecute()
    {
        try
        {
            IsBusy = true;
            UserDialogs.Instance.ShowLoading(string.Empty);
            // Only subscription products are restored. A null list returns at once, and the
            // finally block still hides the loading HUD. An empty list skips the loop and ends
            // with the not-found alert.
            var products = (await _inAppBillingService.GetShopProductList())?.FindAll(p => p.ProductType == ProductTypeEnum.Subscription);
            if (products == null)
                return;

            var isPremium = false;
            // Loops over a copy made by ToList. Example: with two subscriptions, where the first
            // restore returns null and the second returns a purchase, only the second is patched,
            // isPremium ends true, and no alert is shown.
            foreach (var subscription in products.ToList())
            {
                var purchase = await _inAppBillingService.RestoreSubscriptionAsync(subscription, "SubscriptionRestore");
                if (purchase == null) 
                    continue;

                // A successful patch marks the user premium on the server; a failed patch shows a
                // snackbar instead.
                var request = await PatchPurchase(_purchaseService, subscription, purchase.PurchaseToken);
                if (request)
                    await _userSource.Updated(new Dictionary<string, object>()
                    {
                        { "premium", true }
                    });
                else
                    DisplaySnackBar(Translate.Text("ErrorInRequest"), null);
                // Set whenever the store returned a purchase, even if the patch above failed, so
                // the not-found alert appears only when no subscription had a restorable purchase.
                isPremium = true;
            }

            // The HUD is hidden before the alert so the popup is not shown under the loading
            // overlay; the finally block repeats this harmlessly.
            IsBusy = false;
            UserDialogs.Instance.HideHud();

            if (isPremium) return;
            
            await DisplayAlertPopup("", Translate.Text("NoFindPremium"));
        }
        catch (InAppBillingPurchaseException purchaseEx)
        {
            // Store errors get a message mapped from the exception by the billing service.
            DisplaySnackBar(_inAppBillingService.GetMessagesThrowExceptionFromStatusCode(purchaseEx), null);
        }
        catch (Exception ex)
        {
            // Any other error is reported to App Center crash tracking and shown with its message
            // in a snackbar.
            Crashes.TrackError(ex);
            DisplaySnackBar("Looks like something has gone wrong, please try again. Code: " + ex.Message, null);
        }
        finally
        {
            IsBusy = false;
            UserDialogs.Instance.HideHud();
        }
    }

    /// <summary>
    /// Select the setting option
    /// </summary>
    /// <param name="optionsSettings"></param>
    private async Task OptionSettingAction(string optionsSettings)
    {
        // Setting options need the user, so nothing opens until a user is loaded.
        if (User == null) 
            return;

        // The option key from the view is passed unchanged to the settings navigation service,
        // which decides where to go.
        await _optionsSettingsNavigations.SelectedOptionSetting(optionsSettings, User, NavigationService);
    }

    #endregion
}
