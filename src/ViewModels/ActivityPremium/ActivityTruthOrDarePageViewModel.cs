/*
 * Loads a premium truth-or-dare topic and sends the user on to the truth or dare page for it. On
 * new navigation, the topic comes from "ObjectForDialog" and is refreshed through Detail. If it
 * already has a user activity, that activity is loaded and decides IsTruth/IsDare. The command
 * then fetches the truth-or-dare activity for the chosen topic and opens "UserActivitiesPage" when
 * IsTruth is set, or "DarePage" otherwise. When that page returns with Back, ReloadPage picks up
 * its result and leaves at once. OnNavigatedFrom hands the message and image to the page below
 * when IsAnswer is set.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using velvivan.Models.ActivitiesTopic;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.Utils;

namespace velvivan.ViewModels.ActivityPremium;

public class ActivityTruthOrDarePageViewModel : ActivityPremiumViewModelBase
{
    #region Variables

    private readonly IActivityTopicPremiumSources _activityTopicPremiumSources;

    private readonly IUserActivitySource _userActivitySource;

    /// <summary>
    /// Set only by the two activity loaders; SelectedTruthOrDareAction reads it to pick the next
    /// page.
    /// </summary>
    private bool _isTruth;

    /// <summary>
    /// Message returned by the child page in "DisplayMessageInApp"; OnNavigatedFrom prefers it over
    /// the formatted default.
    /// </summary>
    private string? _messageResult;

    /// <summary>
    /// Starts as the navigation object and is replaced by the Detail result; its UserActivities
    /// list feeds GetActivityByTopicPremium.
    /// </summary>
    private ActivityTopicPremium? _activityTopic;

    private bool _isDare;

    private DelegateCommand<TopicPremium?>? _selectedTruthOrDareCommand;

    #endregion

    #region Propiedades que indican cuando es verdad o reto

    private bool IsTruth
    {
        get => _isTruth;
        set
        {
            if (_isTruth == value)
            {
                return;
            }

            _isTruth = value;
            OnPropertyChanged();
        }
    }

    private string? MessageResult
    {
        get => _messageResult;
        set
        {
            if (string.Equals(_messageResult, value, StringComparison.Ordinal))
            {
                return;
            }

            _messageResult = value;

            OnPropertyChanged();
        }
    }

    #endregion
    
    #region Public Properties

    public ActivityTopicPremium? ActivityTopic
    {
        get => _activityTopic;
        set
        {
            if (Equals(_activityTopic,
                    value))
            {
                return;
            }

            _activityTopic = value;
            OnPropertyChanged();
        }
    }

    public bool IsDare
    {
        get => _isDare;
        set
        {
            if (_isDare == value)
            {
                return;
            }

            _isDare = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand<TopicPremium?>? SelectedTruthOrDareCommand
    {
        get => _selectedTruthOrDareCommand;
        set
        {
            if (Equals(_selectedTruthOrDareCommand,
                    value))
            {
                return;
            }

            _selectedTruthOrDareCommand = value;
            OnPropertyChanged();
        }
    }

    #endregion

    #region Constructor

    public ActivityTruthOrDarePageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
        IPopupService popupService, IUserSource userSource, IFirebaseAnalyticsService firebaseAnalyticsService,
        IUserActivitySource userActivitySource, IActivityTopicPremiumSources activityTopicPremiumSources) :
        base(navigationService, eventAggregator, popupService, userSource, firebaseAnalyticsService, userActivitySource)
    {
        _activityTopicPremiumSources = activityTopicPremiumSources;
        _userActivitySource = userActivitySource;
        // The command ignores a null topic; the async lambda is not awaited by the command itself.
        SelectedTruthOrDareCommand = new DelegateCommand<TopicPremium?>(async topicPremium =>
        {
            await SelectedTruthOrDareAction(topicPremium);
        });
    }

    #endregion

    #region Overrides

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.Back:
                // ReloadPage is not wrapped in RunSafe because it catches its own errors.
                await ReloadPage(parameters);
                break;
            case NavigationMode.New:
                // Clears a message left from an earlier visit, so a later exit without a child
                // result uses the formatted default text.
                MessageResult = null;
                await RunSafe(LoadPage(parameters));
                break;
        }
    }

    public override void OnNavigatedFrom(INavigationParameters parameters)
    {
        if (IsAnswer)
        {
            // The default text fills the activity's topic name and the partner's first name into a
            // translated template; either may be null.
            var messageResult =
                string.Format(Translate.Text("GoodForYouHaveSent"),
                    UserActivity?.Activity?.Topic?.Name,
                    User?.CoupleInfo?.FirstName);
            parameters.Add("DisplayMessageInApp", MessageResult ?? messageResult);
            parameters.Add("DisplayImageInApp", "new_roulette.png");
        }

        base.OnNavigatedFrom(parameters);
    }

    #endregion

    #region Private methods

    private async Task LoadPage(INavigationParameters parameters)
    {
        //Recepetion generic object
        if (!parameters.ContainsKey("ObjectForDialog"))
        {
            // Without the expected object there is nothing to show, so the page leaves before
            // loading anything.
            await GoBack(false, false);
            return;
        }

        ActivityTopic = NavigationUtil.GetValueNavigation<ActivityTopicPremium>("ObjectForDialog", parameters);

        // A key present with a null value returns silently, leaving Title unchanged.
        if (ActivityTopic == null)
            return;

        try
        {
            ActivityTopic = await _activityTopicPremiumSources.Detail(ActivityTopic);

            // A topic that already has a user activity loads it directly, which also sets IsTruth
            // and IsDare.
            if (ActivityTopic.UserActivityId.HasValue)
            {
                await GetActivityByUserActivityId(ActivityTopic.UserActivityId);
            }
        }
        catch (Exception ex)
        {
            // IsFromRoulette is cleared before every failure exit in this class.
            IsFromRoulette = false;
            Crashes.TrackError(ex);
            await GoBack(false, false);
        }

        // Runs after the catch as well, so after a failed load the title may still come from the
        // topic that was passed in.
        Title = ActivityTopic?.Topic?.Name;
    }

    private async Task ReloadPage(INavigationParameters parameters)
    {
        try
        {
            // A missing key gives false or null rather than the previous state, so stale results
            // from an earlier child page are not reused.
            IsAnswer = parameters.ContainsKey("ResponseSent") && parameters.GetValue<bool>("ResponseSent");
            MessageResult = parameters.ContainsKey("DisplayMessageInApp")
                ? parameters.GetValue<string>("DisplayMessageInApp")
                : null;
            // After the child page reports back, this page closes too, and OnNavigatedFrom
            // forwards IsAnswer and the message.
            await GoBack(false, false);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            await GoBack(false, true);
        }
    }

    private async Task SelectedTruthOrDareAction(TopicPremium? topicPremium)
    {
        if (topicPremium == null)
            return;

        // The navigation below uses whatever UserActivity and IsTruth hold after this call.
        await RunSafe(GetActivityByTopicPremium(topicPremium));

        var navigationParameters = new NavigationParameters
        {
            { "UserActivity", UserActivity },
            { "ActivityPremium", ActivityTopic }
        };

        // For example, a topic of type ActivityComplete sets IsTruth, giving "UserActivitiesPage";
        // ActivityDare or any other type gives "DarePage".
        var pathNavigation = IsTruth ? "UserActivitiesPage" : "DarePage";

        await NavigationService.NavigateAsync(pathNavigation, navigationParameters);
    }
    
    private async Task GetActivityByTopicPremium(TopicPremium? topicPremiumTruthOrDare)
    {
        if (topicPremiumTruthOrDare == null)
        {
            IsFromRoulette = false;
            await GoBack();
            return;
        }

        // A topic with a null or empty UserActivities list cannot be resolved, so the page leaves.
        if (ActivityTopic?.UserActivities == null || ActivityTopic.UserActivities.Count == 0)
        {
            IsFromRoulette = false;
            await GoBack();
            return;
        }

        try
        {
            // Only the first entry is used; it is sent together with the chosen topic's id.
            var userActivityId = ActivityTopic.UserActivities.First();
            UserActivity = await _userActivitySource.GetTruthOrDareActivity(topicPremiumTruthOrDare.Id, userActivityId);
            if (UserActivity == null)
            {
                IsFromRoulette = false;
                await GoBack();
                return;
            }

            IsTruth = topicPremiumTruthOrDare.ActivityType == Constants.Enums.ActivityTypeEnum.ActivityComplete;
            IsDare = topicPremiumTruthOrDare.ActivityType == Constants.Enums.ActivityTypeEnum.ActivityDare;
        }
        catch (Exception ex)
        {
            IsFromRoulette = false;
            Crashes.TrackError(ex);
            await GoBack();
        }
    }

    private async Task GetActivityByUserActivityId(int? userActivityId)
    {
        if (!userActivityId.HasValue)
        {
            IsFromRoulette = false;
            await GoBack();
            return;
        }

        try
        {
            UserActivity = await _userActivitySource.Get(userActivityId.Value);
            // Both flags come from the topic's numeric activity type; a null anywhere in the chain
            // leaves both false.
            IsTruth = UserActivity?.Activity?.Topic?.ActivityType == 15;
            IsDare = UserActivity?.Activity?.Topic?.ActivityType == 14;
        }
        catch (Exception)
        {
            IsFromRoulette = false;
            await GoBack();
        }
    }

    #endregion
}
