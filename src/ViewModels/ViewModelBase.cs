/*
 * Shared base for the app's Prism view models. It holds bindable state (current user, relationship
 * balance stats, busy flags, snackbar text) and wraps navigation, popups and session access.
 * RunSafe is the common entry for async work: it guards the work with IsBusy and shows or hides
 * the loading HUD. The current user lives in the LocalEnv session; OnAppearing copies it into
 * User, and UpdateUser refreshes it from IUserSource and writes it back.
 * CalculateAndReloadBalanceRelationship ties journey stats, the user refresh, a quiz popup and
 * navigation together, branching on the popup's result type.
 */
using System.ComponentModel;
using System.Diagnostics;
using Controls.UserDialogs.Maui;
using DryIoc;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using Prism.AppModel;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Models.Categories;
using velvivan.Models.Dialogs;
using velvivan.Models.Events;
using velvivan.Models.Notification;
using velvivan.Models.Posts;
using velvivan.Models.Product;
using velvivan.Models.Purchases;
using velvivan.Models.Quiz.InitialQuiz;
using velvivan.Models.User;
using velvivan.Services;
using velvivan.Utils;
using velvivan.ViewModels.Home.Journey;
using velvivan.Views.Dialogs;
using Timer = System.Timers.Timer;

namespace velvivan.ViewModels;

public class ViewModelBase : BindableBase, INotifyPropertyChanged, INavigationAware, IPageLifecycleAware
{
    protected readonly Stopwatch sessionTime = new();

    private InitialQuizStatsModel _balanceRelationship;
    private UserModel _user;

    private bool _isAnswer;

    private bool _isBusy;
    private bool _isBusyList;

    private bool _isClickedButton;

    private bool _isOpenSnackBar;

    private string _cardInstanceGuid;
    private string _imageSnackbar;

    private string _messageSnackBar;

    private DelegateCommand _goBackPageCommand;

    /// <summary>
    /// Every derived view model passes its Prism services through here, and GoBackPageCommand is
    /// built at once so bindings find it before any page event fires.
    /// </summary>
    public ViewModelBase(INavigationService navigationService, IEventAggregator eventAggregator, IPopupService popupService, IUserSource userSource)
    {
        NavigationService = navigationService;
        EventAggregator = eventAggregator;
        PopupService = popupService;
        UserSource = userSource;
        // The shared back command pops without an error popup and without asking the previous page
        // for the next card.
        GoBackPageCommand =
            new DelegateCommand(async void () => { await GoBack(false, false); });
    }

    protected INavigationService NavigationService { get; }
    protected IEventAggregator EventAggregator { get; }

    protected IPopupService PopupService { get; }

    protected IUserSource UserSource { get; }

    /// <summary>
    /// Like every property below, the setter returns early on an equal value, so bindings are
    /// notified only on real changes. Reference types compare with Equals and strings with an
    /// ordinal compare.
    /// </summary>
    public InitialQuizStatsModel BalanceRelationship
    {
        get => _balanceRelationship;
        set
        {
            if (Equals(_balanceRelationship, value)) return;
            _balanceRelationship = value;
            OnPropertyChanged(nameof(BalanceRelationship));
        }
    }

    public UserModel User
    {
        get => _user;
        set
        {
            if (Equals(_user, value)) return;
            _user = value;
            OnPropertyChanged(nameof(User));
        }
    }

    public bool IsAnswer
    {
        get => _isAnswer;
        set
        {
            if (_isAnswer == value) return;
            _isAnswer = value;
            OnPropertyChanged(nameof(IsAnswer));
        }
    }

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            if (_isBusy == value) return;
            _isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
        }
    }

    public bool IsBusyList
    {
        get => _isBusyList;
        set
        {
            if (_isBusyList == value) return;
            _isBusyList = value;
            OnPropertyChanged(nameof(IsBusyList));
        }
    }

    public bool IsClickedButton
    {
        get => _isClickedButton;
        set
        {
            if (_isClickedButton == value) return;
            _isClickedButton = value;
            OnPropertyChanged(nameof(IsClickedButton));
        }
    }

    public bool IsOpenSnackBar
    {
        get => _isOpenSnackBar;
        set
        {
            if (_isOpenSnackBar == value) return;
            _isOpenSnackBar = value;
            OnPropertyChanged(nameof(IsOpenSnackBar));
        }
    }

    public string CardInstanceGuid
    {
        get => _cardInstanceGuid;
        set
        {
            if (string.Equals(_cardInstanceGuid, value, StringComparison.Ordinal)) return;
            _cardInstanceGuid = value;
            OnPropertyChanged(nameof(CardInstanceGuid));
        }
    }

    public string ImageSnackbar
    {
        get => _imageSnackbar;
        set
        {
            if (string.Equals(_imageSnackbar, value, StringComparison.Ordinal)) return;
            _imageSnackbar = value;
            OnPropertyChanged(nameof(ImageSnackbar));
        }
    }

    public string MessageSnackBar
    {
        get => _messageSnackBar;
        set
        {
            if (string.Equals(_messageSnackBar, value, StringComparison.Ordinal)) return;
            _messageSnackBar = value;
            OnPropertyChanged(nameof(MessageSnackBar));
        }
    }

    public DelegateCommand GoBackPageCommand
    {
        get => _goBackPageCommand;
        set
        {
            if (Equals(_goBackPageCommand, value)) return;
            _goBackPageCommand = value;
            OnPropertyChanged(nameof(GoBackPageCommand));
        }
    }

    public virtual void OnNavigatedFrom(INavigationParameters parameters)
    {
    }

    public virtual void OnNavigatedTo(INavigationParameters parameters)
    {
    }

    public virtual void OnAppearing()
    {
#pragma warning disable CA1416
        // Reloads User from the session every time the page appears, so a user changed elsewhere
        // shows up when returning to this page.
        User = GetUserLocal();
#pragma warning restore CA1416
    }

    public virtual void OnDisappearing()
    {
    }

    /// <summary>
    /// With the default displayError of true, the error popup is awaited before navigating, so the
    /// page pops only after the user dismisses it. When nextCard is true, the previous page
    /// receives Action=NextPage. showAnimation or animated false asks Prism to move without
    /// animation ("animated" parameter); navigateToHomePage goes to the main tabs instead of the
    /// previous page; pop names the default move, back to the previous page.
    /// </summary>
    protected async Task GoBack(bool nextCard = false, bool displayError = true, bool showAnimation = true,
        bool navigateToHomePage = false, bool animated = true, bool pop = true)
    {
        if (displayError) await DisplayAlertPopup();

        NavigationParameters parameters = new();
        if (nextCard) parameters.Add("Action", "NextPage");
        // Either flag being false is enough to turn animation off. The key is added only in that
        // case, so by default the move stays animated.
        if (!showAnimation || !animated) parameters.Add("animated", false);

        if (navigateToHomePage)
        {
            // The path starts with "/", which in Prism resets the navigation stack to the main
            // page rather than pushing onto it.
            await NavigationService.NavigateAsync("/NavigationPage/MainPage", parameters);
        }
        else
        {
            await NavigationService.GoBackAsync(parameters);
        }
    }

    protected async Task DisplayAlertPopup(string title = "", string message = "")
    {
        // Null or empty arguments fall back to translated texts, so a call with no arguments shows
        // the generic request-failure message.
        title = string.IsNullOrEmpty(title) ? Translate.Text("Information") : title;
        message = string.IsNullOrEmpty(message) ? Translate.Text("ErrorInRequest") : message;

        await PopupService.Show(new InformationPopup(new PopupParameters
        {
            Title = title,
            Message = message
        }));
    }

    /// <summary>
    /// Runs the task under a single busy flag. If IsBusy is already set, the call returns without
    /// awaiting the task, so work that has already started is never observed. showReloadView
    /// false leaves out the failure alert that invites the user to try again.
    /// </summary>
    protected async Task RunSafe(Task task, bool showLoading = true, string loadingMessage = "", bool showLoadingList = false,
        bool showReloadView = true)
    {
        try
        {
            if (IsBusy) return;
            IsBusy = true;
            // The list spinner follows showLoadingList for this run and is cleared again in
            // finally.
            IsBusyList = showLoadingList;

            if (showLoading)
            {
                UserDialogs.Instance.ShowLoading(loadingMessage);
            }

            await task;
        }
        catch (Exception e)
        {
            // Hide loaders
            IsBusy = false;
            // The flags are cleared here before the alert is awaited, so the page is not shown as
            // busy while the user reads the error; finally clears them once more.
            IsBusyList = false;
            UserDialogs.Instance.HideHud();

            // Track exception   
            Crashes.TrackError(e);

            // Display error   
            if (showReloadView) await UserDialogs.Instance.AlertAsync("Error", "Check your internet connection", "Ok");
        }
        finally
        {
            IsBusy = false;
            IsBusyList = false;
            // Only the HUD this call opened is hidden here, whereas the catch above hides it
            // regardless of showLoading.
            if (showLoading) UserDialogs.Instance.HideHud();
        }
    }

    /// <summary>
    /// Raises PropertyChanged for the calling property, or for the name given.
    /// </summary>
    protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        // Forwards to the BindableBase overload that takes event args, which raises
        // PropertyChanged.
        OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }

    protected static UserModel GetUserLocal()
    {
        // Reads straight from the process-wide session and does not touch the User property.
        return LocalEnv.Instance.CurrentSession.User;
    }

    protected async Task<UserModel> UpdateUser()
    {
        // The session user is kept before invalidation so it can serve as the fallback below.
        UserModel cacheUser = LocalEnv.Instance.CurrentSession.User;

        UserSource.InvalidateUser();

        // If Get yields null, the earlier session user is written back, so the session and the
        // returned value always match. Callers assign the result to User themselves.
        UserModel user = LocalEnv.Instance.CurrentSession.User = await UserSource.Get() ?? cacheUser;

        return user;
    }

    protected async Task NavigateTo(string pageName)
    {
        await NavigationService.NavigateAsync(pageName);
    }

    protected bool IsConnectionInternet()
    {
        // Only NetworkAccess.Internet counts; ConstrainedInternet, Local or None show the popup
        // and return false.
        if (Connectivity.NetworkAccess == NetworkAccess.Internet) return true;

        // The popup is not awaited, so the method returns false at once while the popup is still
        // on screen.
        PopupService.Show(new InformationPopup(new PopupParameters
        {
            Title = Translate.Text("Information"),
            Message = Translate.Text("NoInternetConnection")
        }));
        return false;
    }

    protected async Task LoadBalanceRelationship(IJourneySource journeySource, bool reload = false)
    {
        // The reload flag is passed straight to the source; callers that want fresh stats pass
        // true.
        BalanceRelationship = await journeySource.GetBalanceRelationship(reload);
    }

    protected async Task CalculateAndReloadBalanceRelationship(IJourneySource journeySource, INotificationSource notificationSource, bool loadBalanceRelationship = false,
        bool showDialog = false)
    {
        if (loadBalanceRelationship)
        {
            await LoadBalanceRelationship(journeySource, true);
        }
        // This guard runs after the optional load. Without a user or stats, no dialog is shown and
        // no user refresh happens.
        if (User == null || BalanceRelationship == null) return;

        try
        {
            if (showDialog)
            {
                var parameters = new PopupParameters
                {
                    User = User
                };

                // Captured before the reload below, so the popup mode follows the status as it was
                // before refreshing.
                var coupleStatusIq = BalanceRelationship.CoupleIqAvailable;

                await LoadBalanceRelationship(journeySource, true);

                User = await UpdateUser();
#pragma warning disable CA1416
                if (User == null) return;

                // Mode choice: a user without a couple gets IsWithoutCouple, a couple with
                // CoupleIqAvailable true gets PendingCouple, and otherwise IsSeeResult. For
                // example, IsCouple true with CoupleIqAvailable false gives IsSeeResult.
                if (!User.IsCouple)
                {
                    parameters.IsWithoutCouple = true;
                }
                else if (coupleStatusIq)
                {
                    parameters.PendingCouple = true;
                }
                else if (!coupleStatusIq)
                {
                    parameters.IsSeeResult = true;
                }

                parameters.BalanceRelationship = BalanceRelationship;

                // If the popup closes without a PopupParameters result, the flow ends without
                // changing the stats or navigating.
                if (await PopupService.Show(new LoadingAndFinishQuizPopup(parameters, journeySource)) is not PopupParameters result) return;

                BalanceRelationship = result.BalanceRelationship;

                // The popup's Type string picks the follow-up; any other value does nothing beyond
                // the stats update above.
                switch (result.Type)
                {
                    case "IsWithoutCouple":
                        await NavigationService.NavigateAsync("LinkPartnerPage");
                        break;
                    case "PendingCouple":

                        // The reminder goes to the partner's id, or 0 when there is no couple
                        // info. The snackbar appears only when the send reports success.
                        if (await notificationSource.SendNotificationAsync(new NotificationModel
                            {
                                Code = "006B",
                                UserIdToSendNotification = User?.CoupleInfo?.Id ?? 0,
                                Color = "#FFFFFF"
                            }))
                        {
                            DisplaySnackBar(Translate.Text("ReminderHasBeenSuccessfullySent"));
                        }

                        break;
                    case "SeeResult":
                        await NavigationService.NavigateAsync("BalanceRelationshipResultPage", new NavigationParameters
                        {
                            { "Object", BalanceRelationship }
                        });
                        break;
                }
            }
            else
            {
                // Without the dialog, the user refresh is queued on the main thread and not
                // awaited. This method returns before User changes, and exceptions from the
                // refresh do not reach the catch below.
                MainThread.BeginInvokeOnMainThread(async () => { User = await UpdateUser(); });
            }
        }
        catch (Exception e)
        {
            // Logs the inner exception's message when there is one, then shows the generic error
            // popup.
            LocalEnv.Instance.Log.Error($"Dialog failed. {(e.InnerException ?? e).Message}");
            await PopupService.Show(new InformationPopup(new PopupParameters
            {
                Title = Translate.Text("Information"),
                Message = Translate.Text("ErrorInRequest")
            }));
        }
    }

    public void DisplaySnackBar(string message, string image = null)
    {
        // A null or empty image leaves the previous ImageSnackbar in place.
        if (!string.IsNullOrEmpty(image)) ImageSnackbar = image;

        MessageSnackBar = message;
        // If the snackbar is already open, this raises no change notification, because the setter
        // skips equal values.
        IsOpenSnackBar = true;
    }

    public async Task ChangeNotificationStatusAction()
    {
        try
        {
            // Sends the toggled value: IsSendNotifications true sends false, and false sends true.
            // With no user, null == false is false, so false is sent.
            await ChangeNotificationStatusAction(User?.IsSendNotifications == false);
        }
        catch (Exception e)
        {
#pragma warning disable CA1416
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Error in ChangeNotificationStatusAction: {e.Message}");
        }
    }

    public async Task ChangeNotificationStatusAction(object statusObject)
    {
#pragma warning restore CA1416
        try
        {
            // Convert.ToBoolean turns null into false and accepts bools and strings such as
            // "true". Other values throw and are caught below.
            var status = Convert.ToBoolean(statusObject);

            LocalEnv.Instance.Log.Info($"User.IsSendNotifications: {User?.IsSendNotifications} - status: {status}");

            var parameters = new Dictionary<string, object> { { "is_send_notifications", status } };

            // The server is updated first, then UpdateUser refreshes the session user; the User
            // property itself is not reassigned here.
            await UserSource.Updated(parameters);
            await UpdateUser();
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Error in ChangeNotificationStatusAction: {e.Message}");
        }
    }

    public async Task NavigateToMapPage(CategoryModel category, bool fromCard = false)
    {
        // The fromCard flag travels under the ReloadApp key.
        var navigationParameters = new NavigationParameters { { "Category", category }, { "ReloadApp", fromCard } };

        await NavigationService.NavigateAsync("MapDetailPage", navigationParameters);
    }

    public static async Task<bool> PatchPurchase(IPurchaseService purchaseService, ProductModel product, string purchaseToken)
    {
        try
        {
            // With no token there is nothing to record, so false is returned without calling the
            // service.
            if (string.IsNullOrEmpty(purchaseToken)) return false;

            var billingProduct = await purchaseService.Find(product.Id);
#pragma warning disable CA1416
            // A product without a billing record gets a new one as Original, with the token and
            // price. An existing record only receives the new token.
            if (billingProduct == null)
                await purchaseService.Generate(product.ProductId ?? billingProduct?.ProductId ?? string.Empty, purchaseToken, product.Price,
                    SubscriptionTypeEnum.Original);
            else
                await purchaseService.Update(billingProduct, purchaseToken);

            return true;
        }
        catch (Exception)
        {
            // Any failure from the service becomes false, so callers only learn success or not.
            return false;
        }
    }

    protected async Task MakeProAction()
    {
        await NavigationService.NavigateAsync("SubscriptionPackPage");
    }

    protected async Task GoToChatNoaExecute()
    {
        PopupParameters parameters = new()
        {
            Gif = "noa_modal.gif",
            SubTitle = Translate.Text("NoaTitle"),
            Message = Translate.Text("NoaDescription"),
            CenterContent = true,
            CenterButtons = true,
            ButtonText = Translate.Text("GoTo")
        };
        
        // The chat page opens only when the popup returns a PopupResults; closing it any other way
        // stays on the current page.
        if (await PopupService.Show(new InformationPopup(parameters)) is not PopupResults) return;

        await NavigationService.NavigateAsync("ChatNoaPage");
    }
}
