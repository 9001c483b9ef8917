/*
 * Shows an error message after a failed start-up check and lets the user retry it. Navigation
 * parameters choose the message when the page is first pushed. The retry command re-runs the
 * checks in a fixed order: network access, then a stored session token, then a login call through
 * the user source. Each outcome leads to a different absolute route. A rejected login clears the
 * session, and any other failure returns to this page.
 */
using Microsoft.Maui.Networking;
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
using velvivan.Models.User;
using velvivan.Utils;

namespace velvivan.ViewModels
{
    public class NoInternetConnectionPageViewModel : ViewModelBase
    {
        private readonly IUserSource _userSource;
        private string _errorMessage;
        /// <summary>
        /// Set to true together with a translated message in LoadPage, and left unchanged if
        /// reading the parameters throws.
        /// </summary>
        private bool _errorServer;

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                // The comparison is ordinal, so a value that differs only in letter case still
                // counts as a change and raises a notification.
                if (string.Equals(_errorMessage, value, StringComparison.Ordinal)) return;

                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        public bool ErrorServer
        {
            get => _errorServer;
            set
            {
                if (_errorServer == value) return;

                _errorServer = value;
                OnPropertyChanged(nameof(ErrorServer));
            }
        }

        public DelegateCommand TryAgainNavigateCommand { get; }

        public NoInternetConnectionPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator ,IPopupService popupService, IUserSource userSource) : base(navigationService, eventAggregator ,popupService, userSource)
        {
            _userSource = userSource;
            // TryAgainNavigateAction() is called while the argument is built, so its task is
            // already running when RunSafe receives it.
            TryAgainNavigateCommand = new DelegateCommand(async () => await RunSafe(TryAgainNavigateAction(), true));
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only a fresh push reads the parameters, so returning here by back navigation keeps
            // the message already shown.
            if (parameters.GetNavigationMode() == NavigationMode.New) 
                LoadPage(parameters);
        }

        private void LoadPage(INavigationParameters parameters)
        {
            try
            {
                // The "as" cast turns a value that is not a string into null, which then falls
                // through to the bad-request text below.
                var errorType = parameters["ErrorType"] as string;
                // Only the exact, case-sensitive value "NoInternet" selects the connection text;
                // any other value, including null, selects the bad-request text.
                ErrorMessage = Translate.Text(errorType == "NoInternet" ? "NoInternetConnection" : "BadRequestMessage");
                ErrorServer = true;
            }
            catch (Exception e)
            {
                LocalEnv.Instance.Log.Error("Error loading NoInternetConnectionPage", e);
                // On failure the connection text is used as a fallback, and ErrorServer keeps its
                // previous value.
                ErrorMessage = Translate.Text("NoInternetConnection");
            }
        }
        
        private async Task TryAgainNavigateAction()
        {
            // Checked first so that no login call is made while offline; an offline retry reloads
            // this page with the no-internet message.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                LocalEnv.Instance.Log.Info("The user has no internet access. Opening NoInternetConnectionView...");
                // The leading slash makes this an absolute route, so the navigation stack is
                // rebuilt instead of pushed onto.
                await NavigationService.NavigateAsync("/NavigationPage/NoInternetConnectionPage", new NavigationParameters { { "ErrorType", "NoInternet" } });
                return;
            }
            // An empty or null token leaves nothing to log in with, so the user goes to
            // registration options without any network call.
            if (string.IsNullOrEmpty(LocalEnv.Instance.CurrentSession.Token))
            {
                LocalEnv.Instance.Log.Info("There was no saved token. This must be a new user. Loading WelcomeView.");
                await NavigationService.NavigateAsync("/NavigationPage/RegisterOptionsPage");
                return;
            }
            try
            {
                LocalEnv.Instance.Log.Info("There was a saved token. Trying to authenticate...");

                User = await _userSource.GetForLogin();
                // The fetched user is passed on as the "User" parameter. If navigation reports
                // failure instead of throwing, registration options are opened.
                if (!(await NavigationService.NavigateAsync("/NavigationPage/MainPage", new NavigationParameters { { "User", User } })).Success)
                {
                    LocalEnv.Instance.Log.Error("Error navigating to home");
                    await NavigationService.NavigateAsync("/NavigationPage/RegisterOptionsPage");
                }
            }
            catch (UnauthorizedAccessException)
            {
                // The session is cleared before navigating away once the server rejects the saved
                // credentials.
                LocalEnv.Instance.CurrentSession.Clear();
                LocalEnv.Instance.Log.Warn("User couldn't get authenticated with the saved token. Opening LoginPage...");
                await NavigationService.NavigateAsync("/NavigationPage/RegisterOptionsPage");
            }
            catch (Exception ex)
            {
                LocalEnv.Instance.Log.Error("Unknown error trying to authenticate. Opening NoInternetConnectionView...", ex);
                // Any other error returns to this page without an ErrorType parameter.
                await NavigationService.NavigateAsync("/NoInternetConnectionPage");
            }
        }
    }
}
