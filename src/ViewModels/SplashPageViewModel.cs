/*
 * Runs app start-up. Each time the page appears it picks a random splash image. On new or back
 * navigation it checks connectivity and loads the logged-in user and the remote configuration in
 * parallel. It then starts analytics, push-token and badge work without waiting, and routes by the
 * loaded user. Exceptions from the user load decide the fallback route: a timeout opens the
 * connection error page, an unauthorized, cache-cast or bad-request error clears the session and
 * opens the welcome page, and any other error is sent to crash tracking and opens the welcome
 * page.
 */
using System;
using Plugin.Firebase.CloudMessaging;
using Prism.Events;
using Prism.Navigation;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using Microsoft.AppCenter.Crashes;
using velvivan.Libraries.Cache;
using static velvivan.Libraries.Network.RestUtils;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using velvivan.Libraries.Services.HubSpot;
using velvivan.Libraries.Services.Utils.Contracts;
using velvivan.Libraries.Session;
using velvivan.Models.User;
using velvivan.Utils;

namespace velvivan.ViewModels
{
    public class SplashPageViewModel : ViewModelBase
    {
        private readonly IBadgeService _badgeService;
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
        private readonly IGetDeviceInfo _getDeviceInfo;
        private readonly IHubSpotService _hubSpotService;
        private readonly IPushNotificationService _pushNotificationService;
        private readonly IRemoteConfigurationService _remoteConfiguration;
        private readonly IUserSource _userSource;
        /// <summary>
        /// This initial value is shown until SetSplashImage runs in OnAppearing.
        /// </summary>
        private string _splashImage = "splash1.jpg";

        public string SplashImage
        {
            get => _splashImage;
            set
            {
                if (string.Equals(_splashImage, value, StringComparison.Ordinal)) return;

                _splashImage = value;
                OnPropertyChanged(nameof(SplashImage));
            }
        }

        public SplashPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator ,IPopupService popupService, IUserSource userSource, IBadgeService badgeService, IGetDeviceInfo getDeviceInfo, IFirebaseAnalyticsService firebaseAnalyticsService, IHubSpotService hubSpotService, IPushNotificationService pushNotificationService, IRemoteConfigurationService remoteConfiguration) : base(navigationService, eventAggregator ,popupService, userSource)
        {
            _badgeService = badgeService;
            _getDeviceInfo = getDeviceInfo;
            _firebaseAnalyticsService = firebaseAnalyticsService;
            _hubSpotService = hubSpotService;
            _pushNotificationService = pushNotificationService;
            _remoteConfiguration = remoteConfiguration;
            _userSource = userSource;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            AppStyleStatusHelper.Change(EventAggregator, Constants.Enums.AppStyle.Dark);
            
            // Runs on every appearance, so each visit can show a different image.
            SetSplashImage();
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // New and back navigation both run the full start-up check; any other mode does
            // nothing.
            switch (parameters.GetNavigationMode())
            {
                case NavigationMode.New:
                    await LoadPage();
                    break;
                case NavigationMode.Back: 
                    await LoadPage();
                    break;
            }
        }
        
        private async Task LoadPage()
        {
            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    LocalEnv.Instance.Log.Info("The user has no internet access. Opening NoInternetConnectionView...");
                    // This route is relative, unlike the absolute routes used below, and the
                    // ErrorType parameter selects the no-internet message on that page.
                    await NavigationService.NavigateAsync("NavigationPage/NoInternetConnectionPage", new NavigationParameters { { "ErrorType", "NoInternet" } });
                    return;
                }

                LocalEnv.Instance.Log.Info("There was a saved token. Trying to authenticate...");

                // Both tasks run at the same time. UpdateFromRemoteConfiguration catches its own
                // errors, so only failures from GetAndUpdateUser reach the catch blocks below.
                await Task.WhenAll(
                    GetAndUpdateUser(),
                    UpdateFromRemoteConfiguration()
                );
                
                // Called after User is set so the background work sees the loaded user; it is not
                // awaited.
                InitialTaskInBackground();
                
                // Worked cases: with User null both sides are null and equal, giving WelcomePage.
                // A user whose FirstName equals their Email gives RegisterUpdateProfilePage, and
                // any other user gives MainPage.
                var navigationPage = User?.FirstName == User?.Email ? (User == null ? "WelcomePage" : "RegisterUpdateProfilePage") : "MainPage";
                await NavigationService.NavigateAsync($"/NavigationPage/{navigationPage}");
            }
            catch (TimeoutException)
            {
                LocalEnv.Instance.Log.Warn("The user has no internet access. Opening NoInternetConnectionView...");
                // No ErrorType parameter is passed on a timeout.
                await NavigationService.NavigateAsync("NavigationPage/NoInternetConnectionPage");
            }
            catch (UnauthorizedAccessException)
            {
                await ClearSessionAndNavigateToWelcomePage();
            }
            catch (CacheEntryNotCasteableException)
            {
                await ClearSessionAndNavigateToWelcomePage();
            }
            catch (BadRequestException)
            {
                await ClearSessionAndNavigateToWelcomePage();
            }
            catch (Exception e)
            {
                // Unexpected errors are reported to crash tracking before falling back to the
                // welcome page.
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error("Unknown error trying to authenticate. Opening NoInternetConnectionView...", e);
                await NavigationService.NavigateAsync("NavigationPage/WelcomePage");
            }
        }

        private async Task ClearSessionAndNavigateToWelcomePage()
        {
            LocalEnv.Instance.CurrentSession.Clear();
            LocalEnv.Instance.Log.Warn("User couldn't get authenticated with the saved token. Opening LoginPage...");
            await NavigationService.NavigateAsync("NavigationPage/WelcomePage");
        }

        private void InitialTaskInBackground()
        {
            // The task from the async lambda is not awaited here, so its exceptions are caught
            // inside the lambda, where nothing else would observe them.
            MainThread.BeginInvokeOnMainThread(async () => {
                try
                {
                    await Task.WhenAll(
                        SetEvents(),
                        GetAndUpdateFcmToken()
                    );
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                    LocalEnv.Instance.Log.Error("Error running initial background tasks", e);
                }
            });

            // Runs directly in this method, independent of the work queued above.
            SetCounterBadge();
        }

        private void SetSplashImage()
        {
            var logos = new List<string>
            {
                "splash1.jpg",
                "splash2.jpg",
                "splash3.jpg",
                "splash4.jpg",
                "splash5.jpg",
                "splash6.jpg",
                "splash7.jpg",
                "splash8.jpg"
            };

            // Random.Next(8) returns 0 to 7, so any of the eight names can be picked; a new Random
            // is created on each call.
            SplashImage = logos[new Random().Next(logos.Count)];
        }

        private async Task GetAndUpdateUser()
        {
            User = await _userSource.GetForLogin();
            // The user is stored in the shared session as well as on this view model, so later
            // code can read it from either.
            LocalEnv.Instance.CurrentSession.User = User;
        }
        
        private async Task UpdateFromRemoteConfiguration()
        {
            // Always makes two passes, even when the first succeeds, and the second result
            // replaces the first in the session.
            foreach (var _ in Enumerable.Range(0, 2))
            {
                try
                {
                    await _remoteConfiguration.FetchAndActivateAsync();
                    var remoteConfig = await _remoteConfiguration.GetAsync<RemoteConfigModel>("RemoteConfigPro");
                    LocalEnv.Instance.CurrentSession.RemoteConfig = remoteConfig;
                    LocalEnv.Instance.Log.Info($"IsSpecialPaywall: {LocalEnv.Instance.CurrentSession.RemoteConfig?.IsSpecialPaywall}");
                }
                catch 
                {
                    // Every exception is caught and logged, so a failed pass leaves RemoteConfig
                    // at its previous value and never fails LoadPage.
                    LocalEnv.Instance.Log.Error("Error in fetch remote config in register page");
                }
            }
        }

        private async Task SetEvents()
        {
            // With no user, an empty string is sent as the analytics user id.
            _firebaseAnalyticsService.SetUserId(User?.Id.ToString() ?? string.Empty);
            _firebaseAnalyticsService.LogEvent("open_app");
            // Errors here are not caught in this method; they reach the catch block in
            // InitialTaskInBackground.
            await _hubSpotService.CreateContact(User);
        }

        private async Task GetAndUpdateFcmToken()
        {
            try
            {
                // Without a user there is no account to attach a token to, so no token is
                // requested.
                if (User == null)
                {
                    LocalEnv.Instance.Log.Info("User is null. Skipping FCM token...");
                    return;
                }

                string token = await _pushNotificationService.GetFcmTokenAsync();
                var deviceId = _getDeviceInfo.GetDeviceId();
                // Registers the push token for this device and user. Errors are logged and not
                // rethrown, so the concurrent SetEvents is unaffected.
                await _userSource.CreateOrUpdateNotification(token, deviceId, User);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error("Error getting FCM token", e);
            }
        }

        private void SetCounterBadge(uint? value = null)
        {
            try
            {
                // No user means a badge of 0. Otherwise an explicit value wins, and without one
                // the user's pending count is used, so PendingNotifications 3 sets the badge to 3.
                if (User == null)
                    value = 0;
                else
                    value ??= (uint)User.PendingNotifications;
                _badgeService.SetCount(value.Value);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                LocalEnv.Instance.Log.Error("Error setting counter badge", e);
            }
        }
    }
}
