/*
 * Runs a timed speed call quiz. `LoadPage` splits the activity's options into question pages
 * through `SpeedCallHelper`. Then an instruction popup and a countdown start the animation driven
 * by `Listener`. Each tap on an answer selects that option and deselects its linked one, then
 * either moves to the next page or, on the last page, sends every selected option id to the
 * server. After a successful send it shows a completion popup and navigates back with parameters
 * that tell the previous page what to do next. `_currentQuestionIndex` and the inherited
 * `IsClickedButton` flag carry the state between taps.
 */
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Libraries.Extensions;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using velvivan.Libraries.Services.Utils.Contracts;
using velvivan.Models;
using velvivan.Models.Activities;
using velvivan.Models.Dialogs;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.ViewModels.ActivityPremium.Utils;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.ActivityPremium;


public class ActivitySpeedCallPageViewModel : ActivityPremiumViewModelBase
{

    /// <summary>
    /// Index into `SpeedCallOptions` of the page on screen. `LoadPage` resets it to 0, and each
    /// answered page that is not the last one advances it.
    /// </summary>
    private int _currentQuestionIndex;
    private ObservableCollection<List<OptionsModel>> _speedCallOptions = new ObservableCollection<List<OptionsModel>>();
    private IAnimationListener? _listener;
    private List<OptionsModel>? _currentSpeedCallOption;
    private string _speedCallQuestion = string.Empty;
    private float _progress;
    private bool _bothCompleted;
    private int _position;
    private int _totalPages;
    private string _startCounter = string.Empty;
    private bool _speedCallRunning;
    private DelegateCommand? _closeViewCommand;
    private DelegateCommand<OptionsModel>? _selectedAnswerCommand;

    /// <summary>
    /// Speed Call Options, this list is to take the value convert it and use it as questions and answers.
    /// </summary>
    public ObservableCollection<List<OptionsModel>> SpeedCallOptions
    {
        get => _speedCallOptions;
        set
        {
            if (Equals(_speedCallOptions, value))
            {
                return;
            }

            _speedCallOptions = value;
            OnPropertyChanged(nameof(SpeedCallOptions));
        }
    }

    /// <summary>
    /// Listener to help control the animation.
    /// </summary>
    public IAnimationListener? Listener
    {
        get => _listener;
        set
        {
            if (Equals(_listener, value))
            {
                return;
            }

            _listener = value;
            OnPropertyChanged(nameof(Listener));
        }
    }

    /// <summary>
    /// Current Speed CallOption
    /// </summary>
    public List<OptionsModel>? CurrentSpeedCallOption
    {
        get => _currentSpeedCallOption;
        set
        {
            if (Equals(_currentSpeedCallOption, value))
            {
                return;
            }

            _currentSpeedCallOption = value;
            OnPropertyChanged(nameof(CurrentSpeedCallOption));
        }
    }

    /// <summary>
    /// The Question on the view.
    /// </summary>
    public string SpeedCallQuestion
    {
        get => _speedCallQuestion;
        set
        {
            if (string.Equals(_speedCallQuestion, value, StringComparison.Ordinal))
            {
                return;
            }

            _speedCallQuestion = value;
            OnPropertyChanged(nameof(SpeedCallQuestion));
        }
    }
    /// <summary>
    /// The Percentage according to the Questions Total.
    /// </summary>
    public float Progress
    {
        get => _progress;
        set
        {
            if (_progress == value)
            {
                return;
            }

            _progress = value;
            OnPropertyChanged(nameof(Progress));
        }
    }

    /// <summary>
    /// When both players have answered.
    /// </summary> 
    private bool BothCompleted
    {
        get => _bothCompleted;
        set
        {
            if (_bothCompleted == value)
            {
                return;
            }

            _bothCompleted = value;
            OnPropertyChanged(nameof(BothCompleted));
        }
    }

    /// <summary>
    /// Position of the Speed call options.
    /// </summary>
    public int Position
    {
        get => _position;
        set
        {
            if (_position == value)
            {
                return;
            }

            _position = value;
            OnPropertyChanged(nameof(Position));
        }
    }

    /// <summary>
    /// Total Speed Call options for the view.
    /// </summary>
    public int TotalPages
    {
        get => _totalPages;
        set
        {
            if (_totalPages == value)
            {
                return;
            }

            _totalPages = value;
            OnPropertyChanged(nameof(TotalPages));
        }
    }

    public string StartCounter
    {
        get => _startCounter;
        set
        {
            if (string.Equals(_startCounter, value, StringComparison.Ordinal))
            {
                return;
            }

            _startCounter = value;
            OnPropertyChanged(nameof(StartCounter));
        }
    }

    public bool SpeedCallRunning
    {
        get => _speedCallRunning;
        set
        {
            if (_speedCallRunning == value)
            {
                return;
            }

            _speedCallRunning = value;
            OnPropertyChanged(nameof(SpeedCallRunning));
        }
    }

    public DelegateCommand? CloseViewCommand
    {
        get => _closeViewCommand;
        set
        {
            if (Equals(_closeViewCommand, value))
            {
                return;
            }

            _closeViewCommand = value;
            OnPropertyChanged(nameof(CloseViewCommand));
        }
    }

    public DelegateCommand<OptionsModel>? SelectedAnswerCommand
    {
        get => _selectedAnswerCommand;
        set
        {
            if (Equals(_selectedAnswerCommand, value))
            {
                return;
            }

            _selectedAnswerCommand = value;
            OnPropertyChanged(nameof(SelectedAnswerCommand));
        }
    }

    public ActivitySpeedCallPageViewModel(INavigationService navigationService, 
        IEventAggregator eventAggregator, 
        IPopupService popupService, 
        IUserSource userSource,
        IFirebaseAnalyticsService firebaseAnalyticsService, 
        IUserActivitySource userActivitySource) : 
            base(navigationService, eventAggregator, popupService, userSource, firebaseAnalyticsService, userActivitySource)
    {
        // Closing goes back with the same `GoBack(false, false)` call used when the instructions
        // are declined.
        CloseViewCommand = new DelegateCommand((async void () =>
        {
            await GoBack(false, false);
        }));

        // Each tap is forwarded to `SelectedAnswerAction`, which drops taps that arrive while an
        // earlier one is still being handled.
        SelectedAnswerCommand = new DelegateCommand<OptionsModel>(async void (options) =>
        {
            await SelectedAnswerAction(options);
        });

        Progress = 0;
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        var mode = parameters.GetNavigationMode();

        switch (mode)
        {
            // When this page is returned to with `SpeedCallShowResults` (the key this page adds
            // when the user asks for results), it pops itself right away instead of showing the
            // quiz again.
            case NavigationMode.Back when parameters.ContainsKey("SpeedCallShowResults"):
                await NavigationService.GoBackAsync();
                break;
            case NavigationMode.New:
                await RunSafe(LoadPage(parameters));

                // Instructions appear only if `LoadPage` produced a first page; otherwise it has
                // already navigated back or loaded nothing.
                if(CurrentSpeedCallOption != null)
                    await ShowInstructions();
                break;
        }
    }

    /// <summary>
    /// Shows `currentValue` and counts down to 0, waiting `secondsToDelay` seconds between steps.
    /// For example, (3, 1) shows 3, 2, 1, 0 over about three seconds. A start of 0 shows "0" and
    /// returns at once.
    /// </summary>
    public async Task CountDownAnimation(int currentValue, int secondsToDelay)
    {
        while (true)
        {
            StartCounter = $"{currentValue}";

            if (currentValue == 0)
            {
                break;
            }

            await Task.Delay(secondsToDelay * 1000);

            var newValue = currentValue - 1;
            currentValue = newValue;
        }
    }

    private async Task LoadPage(INavigationParameters parameters)
    {

        await InitializeUserActivity(parameters);

        // An activity with no options, or one already answered, is not replayed: the page goes
        // back and passes `ActivityPremiumNotification` along.
        if (UserActivity?.Activity?.Options == null || UserActivity.IsAnswered)
        {
            await NavigationService.GoBackAsync(new NavigationParameters
            {
                {"Notification", ActivityPremiumNotification}
            });
            return;
        }


        SpeedCallQuestion = UserActivity?.Activity?.QuestionWithName;
        SpeedCallOptions = SpeedCallHelper.FilterOptionByLinkId(UserActivity);
        // The first page becomes current and the index is reset, so progress and `IsLastQuestion`
        // start from page 0.
        CurrentSpeedCallOption = SpeedCallOptions?[0];
        _currentQuestionIndex = 0;


        TotalPages = SpeedCallOptions?.Count ?? 0;
    }

    private async Task SelectedAnswerAction(OptionsModel options)
    {

        // Guards against double taps. The flag is cleared at the end of the method, except on the
        // path that navigates away after a successful send.
        if (IsClickedButton)
        {
            return;
        }

        IsClickedButton = true;

        MarkOptionAsSelected(options);

        if (IsLastQuestion())
        {
            Progress = 1;
            Listener?.Stop();


            // Collects every selected option across the whole activity, not just the current page.
            // It relies on `MarkOptionAsSelected` having set one option of each pair.
            var filterList = UserActivity?.Activity?.Options?.FindAll(x => x.Selected) ?? new List<OptionsModel>();
            await RunSafe(SendToBack(filterList), true, showReloadView: false);


            // `IsAnswer` is refreshed from the server reply in `SendToBack`. If the send was
            // skipped or returned nothing, this block is bypassed and the tap guard is released so
            // the user can retry.
            if (IsAnswer)
            {

                // The reply carries a `MatchPercentage` only when a match result exists, which
                // this code treats as both partners having answered.
                BothCompleted = UserActivity is { Answer.MatchPercentage: { } };

                var popupParameters = new PopupParameters();

                // A user without a partner gets a prompt to link one instead of the completion
                // message.
                if (User is { IsCouple: false })
                {
                    popupParameters.Title = Translate.Text("GreatJob");
                    popupParameters.Message = Translate.Text("ContinuePlayingNoCouple");
                    popupParameters.ButtonText = Translate.Text("LinkPartner");
                }
                else
                {
                    popupParameters.Title = Translate.Text("Congratulations");

                    // The literal is used when the activity has no topic name to insert into the
                    // message.
                    var topicName = UserActivity?.Activity?.Topic?.Name ?? @"Speed Call";

                    popupParameters.Message = BothCompleted
                        ? string.Format(Translate.Text("SpeedCallBothCompletedText"), topicName)
                        : string.Format(Translate.Text("SpeedCallCompletedText"), topicName); 
                    popupParameters.ButtonText = BothCompleted ? Translate.Text("ShowResults") : Translate.Text("Back");
                }

                popupParameters.CenterContent = true;

                var result = await PopupService.Show(new InformationPopup(popupParameters));

                var resultPopUp = result as PopupResults;



                var paramGoBack = new NavigationParameters()
                {
                    { "ResponseSent", true },
                    {"Notification", ActivityPremiumNotification}
                };



                // Results are requested only when the user pressed the popup's button and both
                // answers exist; otherwise the previous page just gets `ResponseSent` and the
                // notification.
                if (resultPopUp is { Action: true } && BothCompleted)
                {
                    paramGoBack.Add("UserActivityId", UserActivity?.Id);
                    paramGoBack.Add("SpeedCallShowResults", true);
                }

                // For a user without a partner, the link action is recorded both on this view
                // model and in the navigation parameters, whatever button was pressed.
                if (User is { IsCouple: false })
                {
                    IsAction = true;
                    Action = "Link";
                    paramGoBack.Add("LinkAction", "Link");
                }

                await NavigationService.GoBackAsync(paramGoBack);
                return;

            }


        }
        else
        {
            // Moves to the next page. Progress is then recomputed from the new index and the
            // animation restarts for that page.
            _currentQuestionIndex = _currentQuestionIndex + 1;
            CurrentSpeedCallOption = SpeedCallOptions?[_currentQuestionIndex];


            ReCalculateProgress();
            Listener?.Restart();

        }


        IsClickedButton = false;
    }


    /// <summary>
    /// Marks the tapped option and clears its linked counterpart, so only one option of each pair
    /// ends up selected. If no linked option is found, nothing is marked, yet the caller still
    /// advances to the next page.
    /// </summary>
    private void MarkOptionAsSelected(OptionsModel options)
    {
        if (options == null)
            return;

        var optionLink = SpeedCallHelper.GetLinkedOption(UserActivity, options);

        if (optionLink == null)
            return;

        {
            options.Selected = true;
            optionLink.Selected = false;
        }

       
    }

    private void ReCalculateProgress()
    {
        // Uses integer math before dividing, so progress is truncated to whole percents. For
        // example, index 1 of 3 gives 100 / 3 = 33, which becomes 0.33, and index 2 gives 0.66.
        if (SpeedCallOptions != null) Progress = ((_currentQuestionIndex * 100 / SpeedCallOptions.Count)/100f);
    }

    private bool IsLastQuestion()
    {
        // When `SpeedCallOptions` is null, the comparison with a null `int?` is false, so it is
        // never treated as the last page.
        return _currentQuestionIndex == SpeedCallOptions?.Count - 1;
    }

    private async Task SendToBack(IEnumerable<OptionsModel> filterList)
    {

        // A busy or offline state skips the send entirely and leaves `UserActivity` and `IsAnswer`
        // unchanged.
        if (IsBusy)
        {
            return;
        }

        if (!IsConnectionInternet())
        {
            return;
        }

        // Options without an `Id`, and any whose `Id` equals its type's default, are dropped from
        // the payload.
        var selectedOptionIds = filterList.Select(option => option.Id ?? default)
            .Where(optionId => optionId != default)
            .ToList();

        // The payload nests the ids as `answer.selected_options`.
        var request = new Dictionary<string, object>
        {
            {
                "answer", new Dictionary<string, object>
                {
                    {
                        "selected_options", selectedOptionIds
                    }
                }
            }
        };

        // A non-null reply replaces `UserActivity`, so the match percentage and topic read
        // afterwards come from the server's copy.
        var sentActivity = await SendAndCatchActivityToBack(request);
        if(sentActivity != null)
        {
            UserActivity = sentActivity;
            IsAnswer = UserActivity.IsAnswered;
        }


    } 
    private async Task ShowInstructions()
    {
        // Waits half a second before opening the instructions popup.
        await Task.Delay(500);

        var result = await PopupService.Show(new InformationPopup(new PopupParameters()
        {
            Title = Translate.Text("SpeedCallInstructionsTitle"),
            Message = Translate.Text("SpeedCallInstructions"),
            ButtonText = Translate.Text("Start"),
            CenterContent = true
        })) as PopupResults;

        // A null popup result (no `PopupResults` returned) clears `IsFromRoulette` before leaving
        // the page.
        if(result == null)
        {
            IsFromRoulette = false;
            await GoBack(false, false);
            return;
        }

        if (result.Action)
        {
            // The animation starts only after the full countdown, so the first page's timer does
            // not run during "3, 2, 1, 0".
            SpeedCallRunning = true;
            await CountDownAnimation(3, 1);
            Listener?.Play();
        }
        else
        {
            await GoBack(false, false);
        }
    }
}
