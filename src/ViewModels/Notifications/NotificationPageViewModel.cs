/*
 * Shows the user's in-app notifications, opens the screen each one points to, and lets the user
 * delete them. The list is fetched through the plural notifications source, which also owns a
 * cache that every delete and open invalidates. Single-item calls (delete, mark read, change
 * state) go through the singular source. Opening a notification records it as the selected item.
 * When the user comes back from the opened screen, navigation parameters decide whether to advance
 * its state, reload the list, delete it or forward to another page. Most failures are logged and
 * swallowed, so the page stays usable.
 */
namespace velvivan.ViewModels.Notifications;

public class NotificationPageViewModel : ViewModelBase
{
    /// <summary>
    /// Per-item operations: Delete, Read and ChangeStatus for a single notification id.
    /// </summary>
    private readonly IUserInAppNotificationSources _userInAppNotificationSources;
    private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
    private readonly IJourneySource _journeySource;
    /// <summary>
    /// List-level operations: Get for the whole notification list and InvalidateCache after
    /// changes.
    /// </summary>
    private readonly IUserInAppNotificationsSources _userInAppNotificationsSources;
    /// <summary>
    /// Cutoff compared with the user's join date to set IsOldUser.
    /// </summary>
    private readonly DateTime _dateOfUpdateNotifications = new(2023, 4, 3);
    private bool _isOldUser;
    /// <summary>
    /// Filled only by CalculateBalanceOfRelationship just before the balance-of-relationship
    /// navigation; stays null until then.
    /// </summary>
    private InitialQuizStatsModel _initialQuizStats;

    /// <summary>
    /// Set when a notification is opened, so BackPageReload can advance that same item's state once
    /// the user returns.
    /// </summary>
    private UserInAppNotification _userInAppNotificationSelected;

    private RangeObservableCollection<UserInAppNotification> _notifications = [];

    public bool IsOldUser
    {
        get => _isOldUser;
        set
        {
            if (_isOldUser == value)
            {
                return;
            }

            _isOldUser = value;
            OnPropertyChanged(nameof(IsOldUser));
        }
    }
    
    private InitialQuizStatsModel InitialQuizStats
    {
        get => _initialQuizStats;
        set
        {
            if (Equals(_initialQuizStats, value))
            {
                return;
            }

            _initialQuizStats = value;
            OnPropertyChanged(nameof(InitialQuizStats));
        }
    }
    
    private UserInAppNotification UserInAppNotificationSelected
    {
        get => _userInAppNotificationSelected;
        set
        {
            if (Equals(_userInAppNotificationSelected, value))
            {
                return;
            }

            _userInAppNotificationSelected = value;
            OnPropertyChanged(nameof(UserInAppNotificationSelected));
        }
    }

    public RangeObservableCollection<UserInAppNotification> Notifications
    {
        get => _notifications;
        set
        {
            if (Equals(_notifications, value))
            {
                return;
            }

            _notifications = value;
            OnPropertyChanged(nameof(Notifications));
        }
    }

    private DelegateCommand _reloadPageCommand;
    public DelegateCommand ReloadPageCommand
    {
        get => _reloadPageCommand;
        set
        {
            if (Equals(_reloadPageCommand, value))
            {
                return;
            }

            _reloadPageCommand = value;
            OnPropertyChanged(nameof(ReloadPageCommand));
        }
    }

    private DelegateCommand<UserInAppNotification> _selectedNotificationExecuteCommand;
    public DelegateCommand<UserInAppNotification> SelectedNotificationExecuteCommand
    {
        get => _selectedNotificationExecuteCommand;
        set
        {
            if (Equals(_selectedNotificationExecuteCommand, value))
            {
                return;
            }

            _selectedNotificationExecuteCommand = value;
            OnPropertyChanged(nameof(SelectedNotificationExecuteCommand));
        }
    } 
    
    private DelegateCommand<UserInAppNotification> _deleteNotificationCommand;
    public DelegateCommand<UserInAppNotification> DeleteNotificationCommand
    {
        get => _deleteNotificationCommand;
        set
        {
            if (Equals(_deleteNotificationCommand, value))
            {
                return;
            }

            _deleteNotificationCommand = value;
            OnPropertyChanged(nameof(DeleteNotificationCommand));
        }
    } 

    public NotificationPageViewModel(INavigationService navigationService,
        IEventAggregator eventAggregator,
        IPopupService popupService,
        IUserSource userSource,
        IFirebaseAnalyticsService firebaseAnalyticsService,
        IJourneySource journeySource,
        IUserInAppNotificationsSources userInAppNotificationsSources,
        IUserInAppNotificationSources userInAppNotificationSources) : base(navigationService, eventAggregator,
        popupService, userSource)
    {
        _firebaseAnalyticsService = firebaseAnalyticsService;
        _journeySource = journeySource;
        _userInAppNotificationsSources = userInAppNotificationsSources;
        _userInAppNotificationSources = userInAppNotificationSources;
        
        DeleteNotificationCommand = new DelegateCommand<UserInAppNotification>(async (x) => await DeleteNotificationAction(x));
        SelectedNotificationExecuteCommand = new DelegateCommand<UserInAppNotification>(async (x) => await SelectedNotificationExecuteAction(x));
        
        // Unlike the event subscription below, the command goes through RunSafe. The event handler
        // calls ReloadPage directly, relying on ReloadPage's own catch.
        ReloadPageCommand = new DelegateCommand(async () => await RunSafe(ReloadPage(), true, "", true));
        // Lets other view models force this list to refetch by publishing ReloadNotificationEvent.
        EventAggregator.GetEvent<ReloadNotificationEvent>().Subscribe(async () => await ReloadPage());
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        
        AppStyleStatusHelper.Change(EventAggregator, Constants.Enums.AppStyle.Light);
    }

    /// <summary>
    /// Only Back and New navigation are handled; any other mode leaves the list untouched.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        var navigationMode = parameters.GetNavigationMode();

        switch (navigationMode)
        {
            case NavigationMode.Back:
            {
                await BackPageReload(parameters);
                break;
            }
            case NavigationMode.New:
            {
                // Passes reload=true so the first load asks the source for fresh data rather than
                // a cached list.
                await LoadPage(true);
                break;
            }
        }
    }

    public override void OnNavigatedFrom(INavigationParameters parameters)
    {
        if (IsAnswer)
        {
            EventAggregator.GetEvent<ReloadCardEvent>().Publish();
        }
        
        base.OnNavigatedFrom(parameters);
    }

    private async Task LoadPage(bool reload = false)
    {
        try
        {
            UserDialogs.Instance.ShowLoading();

            var notifications = await _userInAppNotificationsSources.Get(reload);
            
            // Appends to the existing collection rather than replacing it, unlike ReloadPage which
            // uses ReplaceRange.
            Notifications.AddRange(notifications);

            // Lifted comparison: if User is null the left side is null and the result is false, so
            // IsOldUser becomes false rather than throwing.
            IsOldUser = User?.DateJoined < _dateOfUpdateNotifications;
            
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // On Android only, the loading indicator stays up for an extra two seconds before
                // the finally block hides it.
                await Task.Delay(2000);
            }
        }
        catch (Exception e)
        {
            LocalEnv.Instance.Log.Error($"Error in load notification: {e.Message}");
        }
        finally
        {
            UserDialogs.Instance.HideHud();
        }
    }

    /// <summary>
    /// Each check is independent, so one return can trigger several of them. For example,
    /// parameters holding ResponseSent=true and Action="ReloadBalanceRelationship" both reload the
    /// list and advance the selected item's state.
    /// </summary>
    private async Task BackPageReload(INavigationParameters parameters)
    {
        if (parameters.ContainsKey("ResponseSent") && parameters.GetValue<bool>("ResponseSent"))
        {
            // IsAnswer makes OnNavigatedFrom publish ReloadCardEvent when the user leaves this
            // page.
            IsAnswer = true;
            // ChangeStatus also reloads in its finally block, so this path can fetch the list
            // twice concurrently.
            await Task.WhenAll(ReloadPage(), ChangeStatus(UserInAppNotificationSelected));
        }
        
        if (parameters.ContainsKey("SpeedCallShowResults"))
        {
            await Task.WhenAll(NavigationService.NavigateAsync("ActivitySpeedCallAnsweredPage", parameters), ChangeStatus(UserInAppNotificationSelected));
        }

        if (parameters.ContainsKey("Action") && parameters.GetValue<string>("Action") == "ReloadBalanceRelationship")
        {
            EventAggregator.GetEvent<ReloadJourneyEvent>().Publish();
            EventAggregator.GetEvent<ReloadUsEvent>().Publish();
            
            await RunSafe(ChangeStatus(UserInAppNotificationSelected), true, "", false);
        }
        
        if (parameters.ContainsKey("Delete") && parameters.GetValue<bool>("Delete") && parameters.ContainsKey("Notification"))
        {
            // The item comes from the navigation parameters and may be a different instance from
            // the one in the list. DeleteNotificationAction therefore matches by Id. The call is
            // queued on the main thread and not awaited here.
            MainThread.BeginInvokeOnMainThread(async () => await DeleteNotificationAction(parameters.GetValue<UserInAppNotification>("Notification")));
        }
    }

    private async Task ReloadPage()
    {
        try
        {
            var notifications = await _userInAppNotificationsSources.Get(true);

            // A null result leaves the current list as it is.
            if (notifications == null)
            {
                return;
            }

            Notifications.ReplaceRange(notifications);
        }
        catch (Exception e)
        {
            LocalEnv.Instance.Log.Error($"Error in load notification: {e.Message}");
        }
    }

    /// <summary>
    /// IsClickedButton blocks re-entry while a delete is in flight, so a double tap issues only one
    /// server delete. The local list changes only after the server call reports success; on failure
    /// a generic error popup is shown. In both cases the source cache is invalidated so the next
    /// Get refetches.
    /// </summary>
    private async Task DeleteNotificationAction(UserInAppNotification notificationSelected)
    {
        if (IsBusy || IsClickedButton || notificationSelected == null)
        {
            return;
        }

        IsClickedButton = true;

        var isDeleted = await DeleteNotificationAsync(notificationSelected.Id);

        if (isDeleted)
        {
            var notification = Notifications.FirstOrDefault(x => x.Id == notificationSelected.Id);
            
            if(notification != null)
                Notifications.Remove(notification);
        }
        else
        {
            await DisplayAlertPopup(AppResources.ErrorServerGenericPopupTitle, AppResources.ErrorServerGenericPopupMessage);
        }

        _userInAppNotificationsSources.InvalidateCache();
        
        IsClickedButton = false;
    }

    /// <summary>
    /// The notification's State picks which screen to open. New uses ScreenName and also clears the
    /// New flag and marks it read on the server. Execute uses ExecutedScreenName and Expired uses
    /// ExpiredScreenName. Any other state returns before the cache is invalidated.
    /// </summary>
    private async Task SelectedNotificationExecuteAction(UserInAppNotification userInAppNotification)
    {
        if (userInAppNotification == null || IsBusy)
        {
            return;
        }

        UserInAppNotificationSelected = userInAppNotification;
        string screenName;

        switch (userInAppNotification.State)
        {
            case Constants.Enums.NotificationStatesEnum.New:
            {
                screenName = userInAppNotification.InAppNotification?.ScreenName;
                userInAppNotification.New = false;
                await MarkReadNotificationAsync(userInAppNotification.Id);
                
                break;
            }
            case Constants.Enums.NotificationStatesEnum.Execute:
            {
                screenName = userInAppNotification.InAppNotification?.ExecutedScreenName;
                break;
            }
            case Constants.Enums.NotificationStatesEnum.Expired:
            {
                screenName = userInAppNotification.InAppNotification?.ExpiredScreenName;
                break;
            }
            default:
            {
                return;
            }
        }

        // A null screen name skips navigation but still invalidates the cache.
        if (screenName != null)
        {
            await MakeNavigation(screenName, userInAppNotification,
                userInAppNotification.InstanceId,
                userInAppNotification.CoupleInstanceId,
                userInAppNotification.Url);
        }
        
        _userInAppNotificationsSources.InvalidateCache();
    }
    
    /// <summary>
    /// Returns false only if awaiting RunSafe throws; whatever RunSafe does internally with a
    /// failure decides whether a failed delete reaches the catch.
    /// </summary>
    private async ValueTask<bool> DeleteNotificationAsync(int id)
    {
        try
        {
            await RunSafe(_userInAppNotificationSources.Delete(id), false, "", false);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
    
    private async Task MarkReadNotificationAsync(int id)
    {
        try
        {
            await RunSafe(_userInAppNotificationSources.Read(id), false, "", false);
            SetNumberBadge();
        }
        catch (Exception e)
        {
            LocalEnv.Instance.Log.Error($"Error in mark read notification: '{id}', error: {e}");
        }
    }
    
    /// <summary>
    /// The "GoToBalanceRelationship" name is handled by the journey source instead of a page
    /// navigation. Every other name navigates directly, with the notification always attached.
    /// ObjectId, CoupleObjectId and Url are added only when present. For example, "AnswerPage" with
    /// instanceId 5 and no couple id or url sends Notification, ObjectId=5 and IsAnswerCouple=true.
    /// </summary>
    private async Task MakeNavigation(string screenName, UserInAppNotification notification, int? instanceId = null, int? coupleInstanceId = null, string url = null)
    {
        try
        {
            if (screenName.Equals("GoToBalanceRelationship"))
            {
                await RunSafe(CalculateBalanceOfRelationship(), true, "", false);
                
                // Stats come from RunSafe and may be left null if that fetch failed; in that case
                // nothing is opened.
                if(User == null || InitialQuizStats == null) return;
                
                await _journeySource.GoToBalanceRelationship(this, PopupService, NavigationService, InitialQuizStats, User);
                return;
            }
            
            NavigationParameters parameters = new NavigationParameters
            {
                { "Notification", notification }
            };

            if (instanceId.HasValue)
            {
                parameters.Add("ObjectId", instanceId);
            }
            
            if (coupleInstanceId.HasValue)
            {
                parameters.Add("CoupleObjectId", coupleInstanceId);
            }
            
            if (url != null)
            {
                parameters.Add("Url", url);
            }

            if (screenName is "AnswerActivityPage" or "AnswerPage")
            {
                parameters.Add("IsAnswerCouple", true);
            }

            await NavigationService.NavigateAsync(screenName, parameters);
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Error in make navigation: '{screenName}', error: {e}");
        }
    }
    
    private async Task CalculateBalanceOfRelationship()
    {
        InitialQuizStats = await _journeySource.GetBalanceRelationship(true);
    }
    
    /// <summary>
    /// Advances the state one step: New goes to Execute only when an ExecutedMessage exists, and
    /// Execute goes to Expired only when an ExpiredMessage exists. Expired and other states are not
    /// changed. Because the reload sits in finally, the list is refetched even when notification is
    /// null or the server call throws.
    /// </summary>
    private async Task ChangeStatus(UserInAppNotification notification)
    {
        try
        {
            if (notification == null)
            {
                return;
            }

            switch (notification.State)
            {
                case Constants.Enums.NotificationStatesEnum.New:
                {
                    if (notification.InAppNotification?.ExecutedMessage != null)
                    {
                        await _userInAppNotificationSources.ChangeStatus(notification.Id, Constants.Enums.NotificationStatesEnum.Execute);
                    }
                    break;
                }
                case Constants.Enums.NotificationStatesEnum.Execute:
                {
                    if (notification.InAppNotification?.ExpiredMessage != null)
                    {
                        await _userInAppNotificationSources.ChangeStatus(notification.Id, Constants.Enums.NotificationStatesEnum.Expired);
                    }
                    break;
                }
            }
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Error in make navigation: '{notification}', error: {e}");
        }
        finally
        {
            await RunSafe(ReloadPage(), true, "", false);
        }
    }
    
    private void SetNumberBadge(bool isInitial = false)
    {
        var user = GetUserLocal();

        var numberBadge = Notifications.Count(x => x.New);
    }
}
