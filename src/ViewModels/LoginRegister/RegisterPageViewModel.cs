/*
 * Drives the email registration screen: the three bound fields are checked, then IUserSource
 * registers, logs in and loads the user, and the outcome picks the next step. Success logs a
 * Firebase "register_success" event and navigates to CreatedAccountPage; a server reply marking
 * the email as already registered shows a popup offering to go back to login; other failures show
 * alerts or open the no-connection page. DoRegister reports its outcome through the _repeatedUser
 * and _registerSuccessful fields, not a return value, so RegisterAction relies on RunSafe having
 * finished the DoRegister task before it reads them.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using velvivan.Models.Dialogs;
using velvivan.Models.User;
using velvivan.Constants.Enums;
using static velvivan.Libraries.Network.RestUtils;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using velvivan.Libraries.Session;
using velvivan.Libraries.i18n;
using velvivan.Utils;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.LoginRegister;

public class RegisterPageViewModel : ViewModelBase
{
    private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
    private readonly IUserSource _userSource;
    /// <summary>
    /// Set true in DoRegister once the user is loaded; nothing in this class sets it back to false.
    /// </summary>
    private bool _registerSuccessful;
    /// <summary>
    /// Reset at the start of every DoRegister and set only when the 400 response body carries
    /// "already_registered".
    /// </summary>
    private bool _repeatedUser;
    private bool _isRegistering;
    
    private string _email;
    public string Email
    {
        get => _email;
        set
        {
            // Ordinal comparison, so only an exact text change raises a notification.
            if(string.Equals(_email, value, StringComparison.Ordinal))
                return;
            
            SetProperty(ref _email, value);
        }
    }
    
    private string _password;
    public string Password
    {
        get => _password;
        set
        {
            if(string.Equals(_password, value, StringComparison.Ordinal))
                return;
            
            SetProperty(ref _password, value);
        }
    }
    
    private string _passwordConfirmation;
    public string PasswordConfirmation
    {
        get => _passwordConfirmation;
        set
        {
            if(string.Equals(_passwordConfirmation, value, StringComparison.Ordinal))
                return;
            
            SetProperty(ref _passwordConfirmation, value);
        }
    }
    
    private DelegateCommand _registerCommand;
    public DelegateCommand RegisterCommand
    {
        get => _registerCommand;
        set
        {
            if (Equals(_registerCommand, value))
                return;

            _registerCommand = value;
            OnPropertyChanged();
        }
    }
    
    public DelegateCommand GoBackToLoginPageCommand { get; }
    
    public DelegateCommand PoliciesAndPrivacyCommand { get; }
    
    public DelegateCommand TermsAndUseCommand { get; }

    public RegisterPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
        IPopupService popupService, IUserSource userSource, IFirebaseAnalyticsService firebaseAnalyticsService) : base(navigationService, eventAggregator, popupService, userSource)
    {
        _firebaseAnalyticsService = firebaseAnalyticsService;
        _userSource = userSource;
        
        GoBackToLoginPageCommand = new DelegateCommand(async () => 
            await GoBackToLoginPageAction());

        // The command ignores further taps while a registration is still running.
        RegisterCommand = new DelegateCommand(async () =>
        {
            if (_isRegistering) return;
            _isRegistering = true;
            // The finally clears the flag even if RegisterAction throws, so later taps are not
            // blocked.
            try { await RegisterAction(); }
            finally { _isRegistering = false; }
        });
        
        TermsAndUseCommand = new DelegateCommand(async () => 
            await NavigationUtil.OpenBrowser(Translate.Text("TermsAndUseUrl")));

        PoliciesAndPrivacyCommand = new DelegateCommand(async () => 
            await NavigationUtil.OpenBrowser(Translate.Text("PoliciesAndPrivacyUrl")));
    }
    
    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }
    
    private async Task GoBackToLoginPageAction()
    {
        // The false value makes RegisterOptionsPageViewModel.LoadPage set its NewUser to false on
        // the Back navigation.
        await NavigationService.GoBackAsync(new NavigationParameters
        {
            { "NewUser", false }
        });
    }

    private async Task RegisterAction()
    {
        bool fieldsAreValid = await AreFieldsValid();

        if (!fieldsAreValid) return;
        
        // Email and Password are read now, and the DoRegister task is already started when RunSafe
        // receives it.
        await RunSafe(DoRegister(Email, Password), true, "", false);

        if (_repeatedUser)
        {
            // A result that is not a PopupResults, such as null, ends the method without
            // navigating.
            if (await PopupService.Show(new InformationPopup(new PopupParameters
                {
                    Title = Translate.Text("AlreadyRegisteredUserTitle"),
                    Message = Translate.Text("AlreadyRegisteredUserMessage"),
                    ButtonText = Translate.Text("LoginButton")
                })) is not PopupResults popup)
                return;

            // Goes back the same way as GoBackToLoginPageAction.
            if (popup.Action)
            {
                await NavigationService.GoBackAsync(new NavigationParameters
                {
                    { "NewUser", false }
                });
            }
        }
        
        if (_registerSuccessful)
        {
            await RegisterSuccess();
        }
    }

    private async ValueTask<bool> AreFieldsValid()
    {
        // An empty field fails silently; only a mismatch shows an alert, e.g. "abc" against "abd"
        // shows PasswordNoMatch.
        if (string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(PasswordConfirmation))
            return false;

        // String inequality here is ordinal and case-sensitive, so "Abc" and "abc" do not match.
        if (Password != PasswordConfirmation)
        {
            await DisplayAlertPopup("", Translate.Text("PasswordNoMatch"));
            return false;
        }

        return true;
    }

    private async Task DoRegister(string email, string password)
    {
        // Session and every cache entry are cleared before calling the server, so nothing from an
        // earlier user survives into the new login.
        LocalEnv.Instance.CurrentSession.Clear();
        LocalEnv.Instance.CacheManager.InvalidateAll();
        _repeatedUser = false;

        try
        {
            // Register, log in with the same credentials, invalidate the cached user, then fetch
            // it, so User holds the account just logged in.
            await _userSource.RegisterUser(email, password);
            await _userSource.Login(email, password, true);
            _userSource.InvalidateUser();
            User = await _userSource.Get();
            _registerSuccessful = true;
        }
        catch (BadRequestException ex)
        {
            // A 400 marked already-registered only sets the flag and returns, leaving the popup to
            // RegisterAction; any other 400 shows InvalidEmailPassword.
            if (CheckIfRepeatedUser(ex))
            {
                _repeatedUser = true;
                return;
            }

            await DisplayAlertPopup("", Translate.Text("InvalidEmailPassword"));
        }
        catch (NotFoundException)
        {
            await DisplayAlertPopup("", Translate.Text("InvalidEmailPassword"));
        }
        catch (TimeoutException ex)
        {
            // Timeouts go to the no-connection page without a crash report; other unexpected
            // exceptions are sent to App Center Crashes first.
            await GoToPageNoConnection("Time out in register Exception " + ex.Message);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            await GoToPageNoConnection("Exception in register Exception " + ex.Message);
        }
    }

    private async Task RegisterSuccess()
    {
        Dictionary<string, string> parameters = new()
        {
            { "time", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss") }
        };
        
        _firebaseAnalyticsService.LogEvent("register_success", parameters);
        
        // The leading "/" makes this an absolute Prism navigation that replaces the current stack.
        await NavigationService.NavigateAsync("/NavigationPage/CreatedAccountPage");
    }

    private static bool CheckIfRepeatedUser(BadRequestException exception)
    {
        // Only the presence of the key in the parsed JSON body counts, not its value.
        return JObject.Parse(exception.ResponseBody).ContainsKey("already_registered");
    }
    
    private async Task GoToPageNoConnection(string message)
    {
        LocalEnv.Instance.Log.Error(message);
        // Also absolute, so the no-connection page replaces the whole stack.
        await NavigationService.NavigateAsync("/NoInternetConnectionPage");
    }
}
