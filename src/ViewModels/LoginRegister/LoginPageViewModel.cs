/*
 * Handles email and password sign-in. The login command checks that both fields are set, calls the
 * user source, and acts on the string that DoVerifyRegisterOrLogin returns. A non-empty string is
 * shown in an information popup. An empty string means the no-connection page is already showing.
 * Null, together with a session token, refreshes the user and resets navigation to the main page.
 * Only the login path runs inside RunSafe from the base class; the other two commands just
 * navigate.
 */
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using static velvivan.Libraries.Network.RestUtils;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Models.Dialogs;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.LoginRegister;

public class LoginPageViewModel : ViewModelBase
{
    private string _email;
    private string _password;

    public string Email
    {
        get => _email;
        set
        {
            if (string.Equals(_email, value, StringComparison.Ordinal))
            {
                return;
            }

            _email = value;
            OnPropertyChanged(nameof(Email));
        }
    }

    public string Password
    {
        get => _password;
        set
        {
            if (string.Equals(_password, value, StringComparison.Ordinal))
            {
                return;
            }

            _password = value;
            OnPropertyChanged(nameof(Password));
        }
    }

    public DelegateCommand GoBackToRegisterPageCommand { get; }
    public DelegateCommand LoginCommand { get; }
    public DelegateCommand RecoverPasswordCommand { get; }

    public LoginPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
        IPopupService popupService, IUserSource userSource) : base(navigationService, eventAggregator, popupService,
        userSource)
    {
        GoBackToRegisterPageCommand = new DelegateCommand(async () => await GoBackToRegisterPageAction());
        // Only login is wrapped in RunSafe; the two navigation commands are awaited directly.
        LoginCommand = new DelegateCommand(async () => await RunSafe(LoginAction()));
        RecoverPasswordCommand = new DelegateCommand(async () => await RecoverPasswordAction());
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }

    private async Task GoBackToRegisterPageAction()
    {
        // Goes back one page and sends a NewUser flag set to true to the page being returned to.
        await NavigationService.GoBackAsync(new NavigationParameters { { "NewUser", true } });
    }

    private async Task LoginAction()
    {
        // Null fields skip the attempt without any message, while an empty string is not null and
        // is still sent to the user source.
        if (Email == null || Password == null)
        {
            return;
        }

        var messageError = await DoVerifyRegisterOrLogin(Email, Password);
        if (!string.IsNullOrEmpty(messageError))
        {
            var popupParameters = new PopupParameters
            {
                Title = Translate.Text("Information"),
                Message = messageError
            };

            await PopupService.Show(new InformationPopup(popupParameters));
            return;
        }

        // Only null or empty reaches this point, and empty stops here because navigation to the
        // no-connection page has already happened.
        if (messageError != null)
        {
            return;
        }

        // Runs only after a successful login (a failed one leaves no token); the absolute
        // navigation then clears the login pages from the stack.
        if (string.IsNullOrEmpty(LocalEnv.Instance.CurrentSession.Token))
        {
            return;
        }

        // The user is refreshed before leaving. If this throws, the navigation below is skipped
        // and the exception goes up to RunSafe.
        await UpdateUser();

        await NavigationService.NavigateAsync("/NavigationPage/MainPage");
    }

    private async Task RecoverPasswordAction()
    {
        await NavigationService.NavigateAsync("RecoverPasswordPage");
    }

    /// <summary>
    /// Returns the message to show, null on success, or an empty string for the failures that have
    /// already navigated to the no-connection page.
    /// </summary>
    private async Task<string> DoVerifyRegisterOrLogin(string email, string password)
    {
        try
        {
            await UserSource.Login(email, password, true);
            return null;
        }
        catch (BadRequestException)
        {
            // Bad request, forbidden and not found all map to the same message, so the popup does
            // not reveal which of the three occurred.
            return Translate.Text("WrongEmailPassword");
        }
        catch (ForbiddenException)
        {
            return Translate.Text("WrongEmailPassword");
        }
        catch (NotFoundException)
        {
            return Translate.Text("WrongEmailPassword");
        }
        catch (TimeoutException e)
        {
            // A timeout is only logged, while any other exception is also reported to App Center
            // before the same redirect.
            await GoToPageNoConnection("Time out in register Exception " + e.Message);
            return string.Empty;
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            await GoToPageNoConnection("Exception in register Exception " + e.Message);
            return string.Empty;
        }
    }

    private async Task GoToPageNoConnection(string message)
    {
        LocalEnv.Instance.Log.Error(message);
        // Absolute navigation replaces the whole stack, including the login page.
        await NavigationService.NavigateAsync("/NoInternetConnectionPage");
    }
}
