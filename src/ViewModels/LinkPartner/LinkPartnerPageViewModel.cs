/*
 * Runs the page where a user picks a relationship state and enters a partner's invitation code, or
 * copies and shares their own code. On a new navigation, OnNavigatedTo loads the local user and
 * LoadPage reads the navigation flags, builds the couple-state list and pre-fills the code from
 * any dynamic-link parameters. LinkPartnerAction needs both a code and a selected state; after a
 * successful link it refreshes the user and records a HubSpot contact and Firebase events.
 * GoToHomeAction either goes back, or after registration sends a welcome notification while
 * navigating to the main page. OnNavigatedFrom reports a link to the previous page and clears the
 * consumed dynamic-link code.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Devices;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using velvivan.Libraries.Services.HubSpot;
using velvivan.Libraries.Services.Utils.Contracts;
using velvivan.Libraries.Session;
using velvivan.Models;
using velvivan.Models.Dialogs;
using velvivan.Models.Notification;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.LinkPartner;

public class LinkPartnerPageViewModel:ViewModelBase
{
    private readonly IAppEssentialService _appEssentialService;
    private readonly ICoupleSource _coupleSource;
    private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
    private readonly IHubSpotService _hubSpotService;
    private readonly IUserSource _userSource;
    private readonly IShareService? _shareService;
    private readonly INotificationSource _notificationSource;
    /// <summary>
    /// Set from the "ObjectId" navigation parameter and passed to SendWelcomeEmail to pick the
    /// notification code; stays 0 when the parameter is absent.
    /// </summary>
    private int _registerCoupleState;
    private bool _isCoupleState;
    private bool _isFromRegister;
    private bool _isLinked;
    private bool _isSendNotification;
    private bool _isShared;
    private bool _skipLinkCouple;
    private bool _wrongCode;
    private string? _invitationCode;
    private DelegateCommand? _copyInvitationCodeCommand;
    private DelegateCommand? _goBackPageLinkPartnerCommand;
    private DelegateCommand? _goToHomeCommand;
    private DelegateCommand? _linkPartnerCommand;
    private DelegateCommand? _notificationSettingsCommand;
    private DelegateCommand? _shareInvitationCodeCommand;
    private DelegateCommand<GenericModel>? _coupleStatesSelectedCommand;
    private DelegateCommand<object>? _changeNotificationStatusCommand;
    private ObservableCollection<GenericModel>? _coupleStates;

    /// <summary>
    /// State of the selected option in the Register CoupleStatePage.
    /// </summary>
    private int RegisterCoupleState
    {
        get => _registerCoupleState;
        set => SetProperty(ref _registerCoupleState, value);
    }
    public bool IsCoupleState
    {
        get => _isCoupleState;
        set => SetProperty(ref _isCoupleState, value);
    }
    public bool IsFromRegister
    {
        get => _isFromRegister;
        set => SetProperty(ref _isFromRegister, value);
    }
    public bool IsLinked
    {
        get => _isLinked;
        set => SetProperty(ref _isLinked, value);
    }
    public bool IsSendNotification
    {
        get => _isSendNotification;
        set => SetProperty(ref _isSendNotification, value);
    }
    public bool IsShared
    {
        get => _isShared;
        set => SetProperty(ref _isShared, value);
    }
    public bool SkipLinkCouple
    {
        get => _skipLinkCouple;
        set => SetProperty(ref _skipLinkCouple, value);
    }
    public bool WrongCode
    {
        get => _wrongCode;
        set => SetProperty(ref _wrongCode, value);
    }
    public string? InvitationCode
    {
        get => _invitationCode;
        set => SetProperty(ref _invitationCode, value);
    }
    
    public DelegateCommand? CopyInvitationCodeCommand
    {
        get => _copyInvitationCodeCommand;
        set => SetProperty(ref _copyInvitationCodeCommand, value);
    }
    public DelegateCommand? GoBackPageLinkPartnerCommand
    {
        get => _goBackPageLinkPartnerCommand;
        set => SetProperty(ref _goBackPageLinkPartnerCommand, value);
    }
    public DelegateCommand? GoToHomeCommand
    {
        get => _goToHomeCommand;
        set => SetProperty(ref _goToHomeCommand, value);
    }
    public DelegateCommand? LinkPartnerCommand
    {
        get => _linkPartnerCommand;
        set => SetProperty(ref _linkPartnerCommand, value);
    }
    public DelegateCommand? NotificationSettingsCommand
    {
        get => _notificationSettingsCommand;
        set => SetProperty(ref _notificationSettingsCommand, value);
    }
    public DelegateCommand? ShareInvitationCodeCommand
    {
        get => _shareInvitationCodeCommand;
        set => SetProperty(ref _shareInvitationCodeCommand, value);
    }
    public DelegateCommand<GenericModel>? CoupleStatesSelectedCommand
    {
        get => _coupleStatesSelectedCommand;
        set => SetProperty(ref _coupleStatesSelectedCommand, value);
    }
    public DelegateCommand<object>? ChangeNotificationStatusCommand
    {
        get => _changeNotificationStatusCommand;
        set => SetProperty(ref _changeNotificationStatusCommand, value);
    }
    public ObservableCollection<GenericModel>? CoupleStates
    {
        get => _coupleStates;
        set => SetProperty(ref _coupleStates, value);
    }

    public LinkPartnerPageViewModel(INavigationService navigationService,
        IEventAggregator eventAggregator,
        IPopupService popupService,
        IUserSource userSource,
        IAppEssentialService appEssentialService,
        IFirebaseAnalyticsService firebaseAnalyticsService,
        IHubSpotService hubSpotService,
        ICoupleSource coupleSource,
        IShareService shareService,
        INotificationSource notificationSource) : base(navigationService, eventAggregator, popupService, userSource)
    {
        _appEssentialService = appEssentialService;
        _firebaseAnalyticsService = firebaseAnalyticsService;
        _hubSpotService = hubSpotService;
        _userSource = userSource;
        _shareService = shareService;
        _coupleSource = coupleSource;
        _notificationSource = notificationSource;
        
        // Most commands wrap their async actions in RunSafe, but the go-back and go-home commands
        // do not, and the selection and notification-settings commands run synchronously.
        CopyInvitationCodeCommand = new DelegateCommand(async void () => await RunSafe(CopyInvitationCodeAction()));
        ChangeNotificationStatusCommand = new DelegateCommand<object>(async void (x) => 
            await RunSafe(ChangeNotificationStatusAction(x)));
        CoupleStatesSelectedCommand = new DelegateCommand<GenericModel>(CoupleStatesSelectedAction);
        GoBackPageLinkPartnerCommand = new DelegateCommand(async void () => await GoBackPageLinkPartnerAction());
        GoToHomeCommand = new DelegateCommand(async void () => await GoToHomeAction());
        ShareInvitationCodeCommand = new DelegateCommand(async void () => 
            await RunSafe(ShareInvitationCodeAction()));
        LinkPartnerCommand = new DelegateCommand(async void () => 
            await RunSafe(LinkPartnerAction()));
        NotificationSettingsCommand = new DelegateCommand(NotificationSettingsAction);
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        // Sets the light app style every time the page appears, not only on first navigation.
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }
    
    public override void OnNavigatedTo(INavigationParameters parameters)
    {
        // Only a new navigation loads the page; other modes do nothing, so the current selection
        // and typed code stay as they are.
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.New:
                User = GetUserLocal();
                LoadPage(parameters);
                return;
        }
    }

    public override void OnNavigatedFrom(INavigationParameters parameters)
    {
        // After a successful link, adds "Action"="ReloadUser" to the parameters handed to the page
        // being returned to.
        if (IsLinked)
            parameters.Add("Action", "ReloadUser");

        // Clears the dynamic-link code so a later LoadPage does not pre-fill it again.
        if (LocalEnv.Instance.DynamicLinkParameters?.InvitationCode != null)
            LocalEnv.Instance.DynamicLinkParameters.InvitationCode = null;
    }

    private void LoadPage(INavigationParameters parameters)
    {
        // Both flags depend only on whether the key is present; the values are ignored.
        IsFromRegister = parameters.ContainsKey("IsRegister");
        SkipLinkCouple = parameters.ContainsKey("Skip");

        if (parameters.ContainsKey("ObjectId"))
            RegisterCoupleState = parameters.GetValue<int>("ObjectId");
        
        LoadCoupleStates();
        IsSendNotification = User?.IsSendNotifications ?? false;

        // If the user already has a couple, starts navigating back without awaiting it, so the
        // remaining lines still run.
        if (User?.Couple != null)
            _ = NavigationService.GoBackAsync();

        // Null when no dynamic link supplied a code, leaving the entry empty.
        InvitationCode = LocalEnv.Instance.DynamicLinkParameters?.InvitationCode;
    }

    private void LoadCoupleStates()
    {
        // Each load rebuilds the list, clearing any earlier selection before the user's stored
        // state is applied.
        CreateCoupleStatesList();

        if (User?.CoupleState == null || CoupleStates == null)
            return;

        foreach (var coupleState in CoupleStates)
            coupleState.Selected = coupleState.Id == (int)User.CoupleState;

        IsCoupleState = true;
    }

    private void CreateCoupleStatesList()
    {
        var list = new ObservableCollection<GenericModel>();
        // Copies Id and Value into new GenericModel objects, so setting Selected here never
        // changes the items returned by the couple source.
        foreach (var item in _coupleSource.GetCouplesStates())
        {
            list.Add(new GenericModel
            {
                Id = item.Id,
                Value = item.Value
            });
        }

        CoupleStates = list;
    }

    private async Task GoBackPageLinkPartnerAction()
    {
        // While a state is chosen but nothing is linked or shared yet and the user has no stored
        // state, back only returns to the state choice instead of leaving the page.
        if (IsCoupleState && !IsLinked && !IsShared && User?.CoupleState == null)
        {
            IsCoupleState = false;
            return;
        } 
        
        await RunSafe(GoToHomeAction());
    }

    private async Task GoToHomeAction()
    {
        // Outside the registration flow, simply navigates back and sends no welcome notification.
        if (!IsFromRegister)
        {
            await GoBack(false, false);
            return;
        }

        // Runs the welcome notification and the absolute navigation together. The absolute URI
        // resets the navigation stack, and SendWelcomeEmail catches its own errors, so a failed
        // send does not fault WhenAll.
        await Task.WhenAll(
            SendWelcomeEmail(_registerCoupleState),
            NavigationService.NavigateAsync("/NavigationPage/MainPage")
        );
    }

    private async Task SendWelcomeEmail(int registerCoupleState)
    {
        try
        {
            if (User == null) return;

            // Unlinked users get "001A". Linked users get "001B" for state 0, "001C" for state 1,
            // and "001A" for any other value.
            var emailCode = "001A";
            if (IsLinked)
                emailCode = registerCoupleState switch
                {
                    0 => "001B",
                    1 => "001C",
                    _ => emailCode
                };

            await _notificationSource.SendNotificationAsync(new()
            {
                Code = emailCode, UserIdToSendNotification = User.Id
            });
        }
        catch (Exception e)
        {
            // Errors are logged and swallowed, so the caller's navigation is unaffected.
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error("Error sending welcome email: " + e.Message);
        }
    }

    private async Task CopyInvitationCodeAction()
    {
        if (User == null) return;

        // Does nothing without a user; otherwise copies the user's own code, vibrates for 100 ms
        // and shows a confirmation snackbar.
        await Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard.Default.SetTextAsync(User.InvitationCode);
        Vibration.Vibrate(100);
        DisplaySnackBar(Translate.Text("CopiedText"));
    }

    private void CoupleStatesSelectedAction(GenericModel coupleStateSelected)
    {
        if (CoupleStates == null) return;
        
        // Keeps a single selection: only the item whose Id matches the tapped item stays Selected.
        foreach (var item in CoupleStates)
            item.Selected = item.Id == coupleStateSelected.Id;

        IsCoupleState = true;
    }

    private async Task ShareInvitationCodeAction()
    {
        // Checks the session user's code rather than the User property before requesting a link.
        if (LocalEnv.Instance.CurrentSession.User?.InvitationCode == null)
        {
            await PopupService.Show(new InformationPopup(new PopupParameters
            {
                Title = Translate.Text("Information"),
                Message = Translate.Text("ErrorInRequest")
            }));
            return;
        }
            
        try
        {
            // Fetches the share link from the user source. The translated template receives the
            // user's code as argument 0 and the link as argument 1.
            var linkSend = await _userSource.GetInvitationCodeLink();
            await _shareService!.RequestUriAsync(linkSend!,
                Translate.Text("InvitationCode"),
                string.Format(Translate.Text("ShareInviteCoupleCode"), User?.InvitationCode, linkSend));
            // IsShared becomes true only once the share request returns without throwing.
            IsShared = true;
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            // Any failure while fetching the link or sharing shows the same generic error popup as
            // a missing code.
            await PopupService.Show(new InformationPopup(new PopupParameters
            {
                Title = Translate.Text("Information"),
                Message = Translate.Text("ErrorInRequest")
            }));
        }
    }

    private async Task LinkPartnerAction()
    {
        var coupleStateSelected = GetCoupleStatesSelected();
        // Linking needs both a non-empty code and a selected couple state; otherwise a generic
        // error popup is shown.
        if (string.IsNullOrEmpty(InvitationCode) || coupleStateSelected == null)
        {
            await PopupService.Show(new InformationPopup(new PopupParameters
            {
                Title = Translate.Text("Information"),
                Message = Translate.Text("ErrorInRequest")
            }));
            return;
        } 
            
        _appEssentialService.HideKeyboard();
        // coupleStateSelected.Value is the Id of the selected item (the int? from
        // GetCoupleStatesSelected), not the GenericModel's Value text.
        IsLinked = await _userSource.LinkPartner(InvitationCode, coupleStateSelected.Value);
        
        if (!IsLinked)
        {
            // A failed link sets WrongCode and skips the user refresh and tracking.
            WrongCode = true;
            return;
        }
            
        // Refreshes User before tracking, so HubSpot and the premium event see the updated user.
        User = await UpdateUser();
        await SetContactInHubSpotAndEvent(coupleStateSelected);
    }
    
    private int? GetCoupleStatesSelected()
    {
        // Returns null if the list is null or no item is selected; with several selected, the
        // first wins.
        var result = CoupleStates?.FirstOrDefault(x => x.Selected);
        return result?.Id;
    }

    private void NotificationSettingsAction()
    {
        // Only sets the flag; no settings are changed here.
        SkipLinkCouple = true;
    }

    private async Task SetContactInHubSpotAndEvent(int? coupleState)
    {
        string? coupleStateEvent = null;
        // The state maps as follows: 1 gives "Dating" and the event "dating"; 0 gives "Estable"
        // and "stable"; -1 gives "Visitante" with no state event; any other value or null keeps
        // "Estable" with no state event.
        var status = "Estable";
                
        if (coupleState != null)
        {
            switch (coupleState)
            {
                case 1:
                    status = "Dating";
                    coupleStateEvent = "dating";
                    break;
                case 0:
                    status = "Estable";
                    coupleStateEvent = "stable";
                    break;
                case -1:
                    status = "Visitante";
                    break;
            }
        }   
        
        // Sends the relationship status to HubSpot as the "estado_relacion" contact property.
        await _hubSpotService.CreateContact(User, new() { { "estado_relacion", status } });
        
        _firebaseAnalyticsService.LogEvent("link_couple");
        // Always logs "link_couple", then "user_premium" or "user_without_premium"; a null user
        // counts as not premium.
        _firebaseAnalyticsService.LogEvent(User?.Premium == true ? "user_premium" : "user_without_premium");
        
        if (coupleStateEvent != null)
            _firebaseAnalyticsService.LogEvent(coupleStateEvent);
    }
}
