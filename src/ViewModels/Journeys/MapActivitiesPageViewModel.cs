/*
 * Drives a page that lists one user map's activities in a category. On new navigation it loads the
 * map and its category from navigation parameters, puts a built-in initial-quiz entry with Id 0 at
 * the head of the list, and leaves at most one regular activity open. On back navigation it
 * reloads the map only when the returning page reports "ResponseSent", then shows a completion
 * snackbar and the daily-limit or level-completed popups. A single Countdown, shared across loads,
 * runs a 24-hour lock after the daily activity limit: it updates RemainingTime on each tick and
 * reopens activities when it completes. Taps route to the initial quiz, an activity or its answer
 * depending on the entry's state, and leaving the page reports IsAnswer back to the previous page
 * and detaches the countdown handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Prism.Events;
using Prism.Commands;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Events;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Utils.Contracts;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Models.Activities;
using velvivan.Models.Categories;
using velvivan.Models.Dialogs;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.Models.UserMaps;
using velvivan.Utils;
using velvivan.ViewModels.Home.Journey;
using velvivan.ViewModels.Home.Main;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.Journeys;

public class MapActivitiesPageViewModel : ViewModelBase
{
    /// <summary>
    /// One instance is reused for every load; LoadTimeAsync sets its EndDate, and the Ticked and
    /// Completed handlers are attached and detached as the page is shown or left.
    /// </summary>
    private readonly Countdown _countdown;
    private readonly ICategorySource _categorySource;
    private readonly IJourneySource _journeySource;
    private readonly IMainPageSource _mainPageSource;
    private readonly IShareService _shareService;
    private readonly IUserMapSource _userMapSource;
    private readonly IUserSource _userSource;

    #region -- Public properties --

    /// <summary>
    /// Set only by GenerateQuizActivity, so it keeps its last value when the loaded list already
    /// holds an Id 0 entry; while true, BlockUserActivities closes every regular activity.
    /// </summary>
    private bool _isQuizPending;

    private bool IsQuizPending
    {
        get => _isQuizPending;
        set
        {
            if (_isQuizPending == value) return;

            _isQuizPending = value;
            OnPropertyChanged(nameof(IsQuizPending));
        }
    }

    private CategoryModel _category;

    public CategoryModel Category
    {
        get => _category;
        set
        {
            if (Equals(_category, value)) return;

            _category = value;
            OnPropertyChanged(nameof(Category));
        }
    }

    private ObservableCollection<UserActivityModel> _userActivities;

    public ObservableCollection<UserActivityModel> UserActivities
    {
        get => _userActivities;
        set
        {
            if (Equals(_userActivities, value)) return;

            _userActivities = value;
            OnPropertyChanged(nameof(UserActivities));
        }
    }

    private UserActivityModel _userActivitySelected;

    public UserActivityModel UserActivitySelected
    {
        get => _userActivitySelected;
        set
        {
            if (Equals(_userActivitySelected, value)) return;

            _userActivitySelected = value;
            OnPropertyChanged(nameof(UserActivitySelected));
        }
    }

    private UserMapsModel _userMap;

    public UserMapsModel UserMap
    {
        get => _userMap;
        set
        {
            if (Equals(_userMap, value)) return;

            _userMap = value;
            OnPropertyChanged(nameof(UserMap));
        }
    }

    /// <summary>
    /// True while the daily-limit lock is active; set in LoadAndCreateUserMap, cleared in
    /// OnCountdownCompleted, and it stops NavigateToActivityOrAnswer from opening a new activity.
    /// </summary>
    private bool _blockedMaxActivities;

    public bool BlockedMaxActivities
    {
        get => _blockedMaxActivities;
        set
        {
            if (_blockedMaxActivities == value) return;

            _blockedMaxActivities = value;
            OnPropertyChanged(nameof(BlockedMaxActivities));
        }
    }

    /// <summary>
    /// Shown until the first tick replaces it with the countdown's remaining time in hh:mm:ss form.
    /// </summary>
    private string _remainingTime = "24:00:00";

    public string RemainingTime
    {
        get => _remainingTime;
        set
        {
            if (string.Equals(_remainingTime, value, StringComparison.Ordinal)) return;

            _remainingTime = value;
            OnPropertyChanged(nameof(RemainingTime));
        }
    }

    public DelegateCommand ShareTipCommand { get; }

    private DelegateCommand<UserActivityModel> _userActivitySelectedCommand;

    public DelegateCommand<UserActivityModel> UserActivitySelectedCommand
    {
        get => _userActivitySelectedCommand;
        set
        {
            if (Equals(_userActivitySelectedCommand, value)) return;

            _userActivitySelectedCommand = value;
            OnPropertyChanged(nameof(UserActivitySelectedCommand));
        }
    }

    #endregion

    #region -- Constructor --

    public MapActivitiesPageViewModel(
        INavigationService navigationService,
        IEventAggregator eventAggregator,
        IPopupService popupService,
        IUserSource userSource,
        ICategorySource categorySource,
        IJourneySource journeySource,
        IMainPageSource mainPageSource,
        IShareService shareService,
        IUserMapSource userMapSource)
        : base(
            navigationService,
            eventAggregator,
            popupService,
            userSource)
    {
        _categorySource = categorySource;
        _journeySource = journeySource;
        _mainPageSource = mainPageSource;
        _shareService = shareService;
        _userMapSource = userMapSource;
        _userSource = userSource;

        _countdown = new Countdown();

        // Commands
        ShareTipCommand = new DelegateCommand(async () => await ShareTipAction());

        // The tapped item is stored before acting so that, after returning,
        // DisplaySnackBarOfActivityCompleted can name its topic.
        UserActivitySelectedCommand = new DelegateCommand<UserActivityModel>(async (x) =>
        {
            UserActivitySelected = x;
            await UserActivitySelectedAction(x);
        });
    }

    #endregion -- Constructor --

    #region -- Overrides methods --

    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Beige);
    }

    /// <summary>
    /// Back mode reattaches the countdown handlers that OnNavigatedFrom removed before reloading;
    /// New mode loads through RunSafe; other modes do nothing.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.Back:
                if (BlockedMaxActivities) ResumeCountdown();
                await ReloadPage(parameters);
                break;
            case NavigationMode.New:
                await RunSafe(LoadPage(parameters));
                break;
        }
    }

    public override void OnNavigatedFrom(INavigationParameters parameters)
    {
        base.OnNavigatedFrom(parameters);
        // The previous page reads this in its own ReloadPage to decide whether to refresh, and the
        // event is published only when something was answered.
        parameters.Add("ResponseSent", IsAnswer);
        if (IsAnswer) EventAggregator.GetEvent<ReloadCardEvent>().Publish();
        // Detaches the countdown handlers so ticks stop updating this page while it is hidden;
        // ResumeCountdown attaches them again.
        UnloadAsync();
    }

    #endregion -- Overrides methods --

    #region -- Private helpers --

    /// <summary>
    /// Accepts either a "Map" model, optionally with a "Category", or an "ObjectId" map id; with
    /// neither, the page navigates back.
    /// </summary>
    private async Task LoadPage(INavigationParameters parameters)
    {
        if (parameters.ContainsKey("Map"))
        {
            if (parameters.ContainsKey("Category"))
            {
                Category = parameters.GetValue<CategoryModel>("Category");

                // A passed category without MapImageTip is fetched again in full; the passed one
                // is kept if the fetch returns null.
                if (Category.MapImageTip == null)
                {
                    var category = await _categorySource.GetCategory(Category.Id);
                    if (category != null) Category = category;
                }
            }

            var map = parameters.GetValue<UserMapsModel>("Map");
            await LoadAndCreateUserMap(map);

            // Without a Category parameter, the category is known only after the map loads.
            if (Category == null && UserMap?.Map != null)
                Category = await _categorySource.GetCategory(UserMap.Map.Category);
        }
        else if (parameters.ContainsKey("ObjectId"))
        {
            // Only the id is known here, so a model holding just that id is passed and
            // LoadAndCreateUserMap fetches the rest by it.
            int id = parameters.GetValue<int>("ObjectId");
            await LoadAndCreateUserMap(new UserMapsModel { Id = id });

            if (UserMap?.Map == null) return;
            int category = UserMap.Map.Category;
            var value = await _categorySource.GetCategory(category);
            Category = value;
        }
        else
            await GoBack();
    }

    /// <summary>
    /// The snackbar from the parameters is shown first; the map is reloaded only when
    /// "ResponseSent" is present and true and a map was already loaded.
    /// </summary>
    private async Task ReloadPage(INavigationParameters parameters)
    {
        _mainPageSource.DisplaySnackbarByNavigationsParameters(this, parameters);

        if (!parameters.ContainsKey("ResponseSent") || UserMap == null) return;
        if (!parameters.GetValue<bool>("ResponseSent")) return;

        await RunSafe(LoadAndCreateUserMap(UserMap, true));

        // Setting IsAnswer makes this page report "ResponseSent" to its own caller when it is
        // left.
        IsAnswer = true;
        DisplaySnackBarOfActivityCompleted();
        // Both run together; DisplayBlockedMaxActivities returns at once unless the lock is on,
        // and DisplayLevelCompletedDialog returns at once unless Progress reached 1.
        await Task.WhenAll(DisplayBlockedMaxActivities(), DisplayLevelCompletedDialog());
    }

    private void DisplaySnackBarOfActivityCompleted()
    {
        var topic = UserActivitySelected?.Activity?.Topic;

        if (topic == null | Category == null) return;
        DisplaySnackBar(string.Format(Translate.Text("GreatYouHaveDone"), topic.Name), Category.MapCharacter);
    }

    /// <summary>
    /// The reload flag goes both to the map source and to ReloadUserActivities, which then patches
    /// the existing collection instead of replacing it.
    /// </summary>
    private async Task LoadAndCreateUserMap(UserMapsModel userMap, bool reload = false)
    {
        UserMap = await _userMapSource.Get(userMap.Id, reload);

        if (UserMap.UserActivities == null)
        {
            await GoBack();
            return;
        }

        // Keeps any title already set; for a map with Order 0 the format argument is 1, and with
        // no Map the argument is null.
        UserMap.TitleInMap ??= string.Format(Translate.Text("MapOrderLevels"), UserMap.Map?.Order + 1);

        // The Id 0 check keeps a list that already holds the quiz entry from getting a second one.
        if (!UserMap.UserActivities.Exists(x => x.Id == 0))
        {
            var quizActivity = GenerateQuizActivity(UserMap);
            UserMap.UserActivities.Insert(0, quizActivity);
        }

        // The lock lasts 24 hours from the last activity, taken as local time; a last activity in
        // the future does not lock. Example: last activity at 09:00, now 15:00, so the countdown
        // ends at 09:00 next day and starts near 18:00:00.
        if (UserMap.IsMaxActivity && UserMap.LastActivityTime != null)
        {
            var date = UserMap.LastActivityTime.Value.ToLocalTime();
            var dateTimeSubtract = DateTime.Now.Subtract(date);

            if (dateTimeSubtract >= TimeSpan.Zero)
            {
                BlockedMaxActivities = true;
                await LoadTimeAsync(date);
            }
        }

        ReloadUserActivities(UserMap.UserActivities, reload);
    }

    private Task LoadTimeAsync(DateTime time)
    {
        // End time is the given local time plus 24 hours; the method does its work synchronously
        // and returns a completed task.
        _countdown.EndDate = time + new TimeSpan(24, 00, 00);
        _countdown.Start();
        // Handlers are attached after Start. Any earlier subscription is removed first, so each
        // handler is attached once.
        UnloadAsync();
        _countdown.Ticked += OnCountdownTicked;
        _countdown.Completed += OnCountdownCompleted;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Called before every attach and from OnNavigatedFrom, so the two handlers are attached at
    /// most once at a time.
    /// </summary>
    private void UnloadAsync()
    {
        _countdown.Ticked -= OnCountdownTicked;
        _countdown.Completed -= OnCountdownCompleted;
    }

    private void ResumeCountdown()
    {
        UnloadAsync();
        _countdown.Ticked += OnCountdownTicked;
        _countdown.Completed += OnCountdownCompleted;
        // If the end time passed while the page was hidden, completion runs here so the lock
        // clears without waiting for an event.
        if (_countdown.EndDate <= DateTime.Now) OnCountdownCompleted();
    }

    private void OnCountdownTicked()
    {
        // For example, a remaining time of 5 hours 3 minutes 9 seconds displays as 05:03:09.
        RemainingTime = _countdown.RemainTime.ToString(@"hh\:mm\:ss");
    }

    /// <summary>
    /// Clears the lock, then patches the list in place through the reload path; it does nothing
    /// more when no activities are loaded.
    /// </summary>
    private void OnCountdownCompleted()
    {
        BlockedMaxActivities = false;

        if (UserMap?.UserActivities == null) return;
        ReloadUserActivities(UserMap.UserActivities, true);
    }

    /// <summary>
    /// The quiz counts as pending when it is available or not yet answered, and this also sets
    /// IsQuizPending, which BlockUserActivities reads next. Every Id is 0 so the page can recognise
    /// this entry.
    /// </summary>
    private UserActivityModel GenerateQuizActivity(UserMapsModel userMap)
    {
        IsQuizPending = userMap.InitialQuizAvailable || !userMap.InitialQuizAnswered;

        return new UserActivityModel
        {
            Id = 0,
            IsAvailable = IsQuizPending,
            Activity = new ActivityModel
            {
                Id = 0,
                Topic = new TopicModel
                {
                    Id = 0,
                    Name = Translate.Text("InitialQuiz"),
                    Image = "initial_quiz_icon.svg",
                    LightIcon = "initial_quiz_light_icon.svg",
                    DarkIcon = "initial_quiz_dark_icon.svg"
                }
            },
            Transformations = userMap.TransformationsInitialQuiz,
            IsAnswered = userMap.InitialQuizAnswered,
            CoupleAnswer = userMap.InitialCoupleQuizAnswered
        };
    }

    /// <summary>
    /// The first load, or a call without reload, builds a new collection; otherwise only changed
    /// rows are swapped, on the main thread.
    /// </summary>
    private void ReloadUserActivities(List<UserActivityModel> userActivities, bool reload)
    {
        var activities = BlockUserActivities(userActivities);
        
        if (UserActivities == null || !reload)
        {
            UserActivities = new ObservableCollection<UserActivityModel>(activities);
            return;
        }

        ReplaceUserActivities(activities);
    }

    /// <summary>
    /// Rows are matched by Id. Items missing from the current collection are ignored, rows absent
    /// from the new data stay, and a row is swapped only when IsAnswered, Purchased or IsAvailable
    /// differ, so unchanged rows keep their item.
    /// </summary>
    private void ReplaceUserActivities(IEnumerable<UserActivityModel> userActivities)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            if (UserActivities == null) return;

            var activities = userActivities.ToList();
            foreach (var userActivityModel in activities)
            {
                var collectionActivity =
                    UserActivities.FirstOrDefault(x => x.Id == userActivityModel.Id);
                if (collectionActivity == null) continue;

                if (collectionActivity.IsAnswered == userActivityModel.IsAnswered &&
                    collectionActivity.Purchased == userActivityModel.Purchased &&
                    collectionActivity.IsAvailable == userActivityModel.IsAvailable) continue;

                var index = UserActivities.IndexOf(collectionActivity);
                UserActivities[index] = userActivityModel;
            }
        });
    }

    /// <summary>
    /// Changes IsAvailable on the given models in place and returns the same list, quiz entry
    /// included. Example: with no quiz pending and A answered, B open and C open, only B stays
    /// available; A and C are set unavailable. If the quiz is pending, every regular entry is
    /// closed.
    /// </summary>
    private IEnumerable<UserActivityModel> BlockUserActivities(List<UserActivityModel> userActivities)
    {
        // Limita las actividades para que solo pueda ser resuelta una seguida
        bool isFirstAvailable = false;

        var collection = userActivities.Where(userActivity => userActivity.Id != 0);
        foreach (var userActivity in collection)
        {
            if (!isFirstAvailable && userActivity is { IsAvailable: true, IsAnswered: false, Skipped: false, } && !IsQuizPending)
            {
                isFirstAvailable = true;
            }
            else userActivity.IsAvailable = false;
        }

        return userActivities;
    }

    /// <summary>
    /// Runs only once Progress reaches 1. CourseMaps is read as "current/total": "3/3" sets
    /// Finished, while "2/3" does not.
    /// </summary>
    private async Task DisplayLevelCompletedDialog()
    {
        if (UserMap == null || UserMap.Progress < 1) return;

        var parameters = new PopupParameters { Category = Category, UserMap = UserMap, IsPremium = User is { IsPremium: true } };

        if (Category?.CourseMaps != null)
        {
            var appearances = Category.CourseMaps.Split('/');
            int currentCourse = int.Parse(appearances[0]);
            int courseMaps = int.Parse(appearances[1]);

            if (currentCourse >= courseMaps)
                parameters.Finished = true;
        }

        try
        {
            // Show popup with levels completed
            var response = await PopupService.Show(new LevelCompletedPopup(parameters));

            // A secondary action opens the subscription page and then still goes on to check the
            // primary action below.
            if (response is not PopupResults result) return;
            // If warning action is detected it navigates to Subscription Page
            if (result.SecondaryAction) await NavigationService.NavigateAsync("SubscriptionPackPage");

            if (UserMap?.Map == null) return;
            if (result.Action && !string.IsNullOrEmpty(result.Value))
            {
                var navigationParameters = new NavigationParameters();
                // Any other value still goes back, with only empty parameters; "NextLevel" also
                // passes the map's category id.
                switch (result.Value)
                {
                    case "NextLevel":
                        navigationParameters.Add("Action", "NextLevel");
                        navigationParameters.Add("Category", UserMap.Map.Category);
                        break;
                    case "SeeJourney":
                        navigationParameters.Add("Action", "SeeJourney");
                        break;
                }

                await NavigationService.GoBackAsync(navigationParameters);
            }
        }
        catch (Exception e)
        {
            // A failure is tracked and logged, and a generic alert is shown instead of the popup
            // flow.
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Dialog failed. {(e.InnerException ?? e).Message}");
            await DisplayAlertPopup();
        }
    }

    /// <summary>
    /// Nothing is shared when no link comes back; the message takes the tip text, a newline and the
    /// link as its three format arguments.
    /// </summary>
    private async Task ShareTipAction()
    {
        var url = await _userSource.GetDynamicLink();
        if (string.IsNullOrEmpty(url)) return;

        string message = string.Format(Translate.Text("ShareTip"), UserMap?.Tip?.Description, "\n", url);
        await _shareService.RequestTextAsync(message);
    }

    /// <summary>
    /// Id 0 is the initial quiz: an unanswered quiz opens its page, while an answered one whose
    /// partner's answer is not true asks the journey source for the locked-map notice. Any other Id
    /// goes to the activity or its answer.
    /// </summary>
    private async Task UserActivitySelectedAction(UserActivityModel userActivity)
    {
        if (UserMap == null | Category == null) return;

        if (userActivity.Id != 0 ) // -> Go to activity page or activity answer
            await NavigateToActivityOrAnswer(userActivity, Category, UserMap);
        
        else // -> Go to initial quiz
        {
           if (!userActivity.IsAnswered)
            {
                await NavigateToInitialQuiz(UserMap.Id, Category);
                return;
            }

            // Display couple user's quiz is pending to be answered
            if (User == null || userActivity.CoupleAnswer == true) return;
            await _journeySource.NotifyMapUserLocked(this, User, UserMap, Category);
        }
    }

    private async Task NavigateToActivityOrAnswer(UserActivityModel userActivity, CategoryModel category, UserMapsModel userMap)
    {
        // Answered or skipped entries always open the answer, even during the daily lock; closed,
        // unanswered entries do nothing; an open entry shows the lock popup while locked.
        if (!userActivity.IsAvailable && !userActivity.IsAnswered && !userActivity.Skipped) return;

        if (userActivity.IsAnswered || userActivity.Skipped)
        {
            await NavigateToAnswer(userActivity, category, userMap);
            return;
        }

        if (BlockedMaxActivities)
        {
            await DisplayBlockedMaxActivities();
            return;
        }

        await NavigateToUserActivity(userActivity, category);
    }

    private async Task NavigateToInitialQuiz(int userMapId, CategoryModel category)
    {
        await NavigationService.NavigateAsync("MapNewInitialQuizPage",
            new NavigationParameters { { "UserMapId", userMapId }, { "Category", category } });
    }

    private async Task NavigateToAnswer(UserActivityModel userActivity, CategoryModel category, UserMapsModel userMap)
    {
        await NavigationService.NavigateAsync("AnswerPage",
            new NavigationParameters
            {
                { "UserActivity", userActivity },
                { "Category", category },
                { "UserMap", userMap }
            });
    }

    private async Task NavigateToUserActivity(UserActivityModel userActivity, CategoryModel category)
    {
        // Returns without navigating when the list has not been loaded yet.
        if (UserActivities == null) return;

        await NavigationService.NavigateAsync("UserActivitiesPage",
            new NavigationParameters { { "UserActivity", userActivity }, { "Category", category } });
    }

    #region -- Display popup descriptions --

    /// <summary>
    /// Shown only while the lock is on. A null or non-PopupResults response, or one with neither
    /// action, ends here; the primary action adds "GoToJourney", and the leading slash in
    /// "/MainPage" makes Prism reset the navigation stack.
    /// </summary>
    private async Task DisplayBlockedMaxActivities()
    {
        if (!BlockedMaxActivities) return;

        try
        {
            var popupParameters = new PopupParameters
            {
                Title = string.Format(Translate.Text("MaxActivitiesDialogTitle"), User?.FirstName),
                SubTitle = Translate.Text("MaxActivitiesDialogSubtitle"),
                Image = "test_completed.png",
                Message = Translate.Text("MaxActivitiesDialogText"),
                ButtonText = Translate.Text("MaxActivitiesDialogButton"),
                SecondaryButtonText = Translate.Text("MaxActivitiesDialogSecondaryButton"),
                CenterContent = true,
                CenterButtons = true
            };

            var response = await PopupService.Show(new InformationPopup(popupParameters)) as PopupResults;

            if (response == null) return;
            if (response is { Action: false, SecondaryAction: false }) return;

            var parameters = new NavigationParameters();
            if (response.Action) parameters.Add("Action", "GoToJourney");

            await RunSafe(NavigationService.NavigateAsync("/MainPage", parameters));
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
            LocalEnv.Instance.Log.Error($"Dialog failed. {(e.InnerException ?? e).Message}");
            await DisplayAlertPopup();
        }
    }

    #endregion -- Display popup descriptions --

    #endregion -- Private helpers --
}
