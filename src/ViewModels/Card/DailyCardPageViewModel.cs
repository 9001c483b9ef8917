/*
 * View model for a pager of daily couple activity cards that advances by itself on a timer. On
 * first navigation, LoadPage fetches categories and daily activities in parallel. It goes back
 * with an up-to-date message when there is nothing to show; otherwise it jumps past the last seen
 * card, fills the question and answer text and starts the timer. The timer and the Back and Next
 * commands all run NextPageAction, which marks the card being left as read, moves Position,
 * rebuilds the text and restarts the timer. Position indexes DailyCoupleUserActivities throughout,
 * so it must stay within the collection's bounds.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.Extensions;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.Activities;
using velvivan.Models.Categories;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.Utils;

namespace velvivan.ViewModels.Card;

public class DailyCardPageViewModel : ViewModelBase {
    private RangeObservableCollection<DailyCoupleUserActivityModel> _dailyCoupleUserActivities;
    private List<CategoryModel> _categories;
    private bool _animateHearts;
    private DeviceTimer _timer;
    private int _totalPages = 0;
    private const int TimeToWaitDefault = 7000;
    /// <summary>
    /// Delay in milliseconds before the page advances by itself, 7000 by default. It is read only
    /// when LoadPage creates the timer.
    /// </summary>
    private int _timeToWait = TimeToWaitDefault;
    private bool _isReload = false;
    private bool _isReset = false;
    private int _position;
    private readonly ICategorySource _categorySource;
    private readonly IDailyCoupleActivitySource _dailyCoupleActivitySource;
    private readonly IUserActivitySource _userActivitySource;
    private CategoryModel _currentCategory;
    /// <summary>
    /// For these topics, the formatted option text is shown as the question and the raw answer
    /// Response is shown as the answer.
    /// </summary>
    private readonly List<TopicEnum> _activitiesWithNameCouple = [TopicEnum.ActivityComplete, TopicEnum.ActivitySelectAndCompleteRandom];
    private string _currentQuestion;
    private string _userOptionSelected;
    private DelegateCommand _likeCommand;
    private DelegateCommand _mapDetailCommand;
    private DelegateCommand _backPageCommand;
    private DelegateCommand _nextPageCommand;

    private DeviceTimer Timer { get => _timer; set { if (Equals(_timer, value)) { return; } _timer = value; OnPropertyChanged();} }
    private List<CategoryModel> Categories { get => _categories; set { if (Equals(_categories, value)) { return; } _categories = value; OnPropertyChanged();} }
    private int TotalPages { get => _totalPages; set { if (_totalPages == value) { return; } _totalPages = value; OnPropertyChanged();} }
    public CategoryModel CurrentCategory { get => _currentCategory; set { if (Equals(_currentCategory, value)) { return; } _currentCategory = value; OnPropertyChanged();} }

    public DelegateCommand LikeCommand { get => _likeCommand; set {
        if (Equals(_likeCommand, value)) {
            return;
        } _likeCommand = value; OnPropertyChanged();
    } }

    public DelegateCommand MapDetailCommand { get => _mapDetailCommand; set {
        if (Equals(_mapDetailCommand, value)) {
            return;
        } _mapDetailCommand = value; OnPropertyChanged();
    } }

    public DelegateCommand BackPageCommand { get => _backPageCommand; set {
        if (Equals(_backPageCommand, value)) {
            return;
        } _backPageCommand = value; OnPropertyChanged();
    } }

    public DelegateCommand NextPageCommand { get => _nextPageCommand; set {
        if (Equals(_nextPageCommand, value)) {
            return;
        } _nextPageCommand = value; OnPropertyChanged();
    } }
    public RangeObservableCollection<DailyCoupleUserActivityModel> DailyCoupleUserActivities { get => _dailyCoupleUserActivities; set { if (Equals(_dailyCoupleUserActivities, value)) { return; } _dailyCoupleUserActivities = value; OnPropertyChanged();} }
    public bool AnimateHearts { get => _animateHearts; set { if (_animateHearts == value) { return; } _animateHearts = value; OnPropertyChanged();} }
    public bool IsReload { get => _isReload; set { if (_isReload == value) { return; } _isReload = value; OnPropertyChanged();} }
    public bool IsReset { get => _isReset; set { if (_isReset == value) { return; } _isReset = value; OnPropertyChanged();} }
    public int Position { get => _position; set { if (_position == value) { return; } _position = value; OnPropertyChanged();} }
    public int TimeToWait { get => _timeToWait; set { if (_timeToWait == value) { return; } _timeToWait = value; OnPropertyChanged();} }
    public string CurrentQuestion { get => _currentQuestion; set { if (string.Equals(_currentQuestion, value, StringComparison.Ordinal)) { return; } _currentQuestion = value; OnPropertyChanged();} }
    public string UserOptionSelected { get => _userOptionSelected; set { if (string.Equals(_userOptionSelected, value, StringComparison.Ordinal)) { return; } _userOptionSelected = value; OnPropertyChanged();} }

    public DailyCardPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,  IPopupService popupService, IUserSource userSource, ICategorySource categorySource, IDailyCoupleActivitySource dailyCoupleActivitySource, IUserActivitySource userActivitySource) : base(navigationService, eventAggregator, popupService, userSource) {
        _categorySource = categorySource;
        _dailyCoupleActivitySource = dailyCoupleActivitySource;
        _userActivitySource = userActivitySource;
        _categories = [];
        _dailyCoupleUserActivities = [];

        // Going back uses the same path as going forward, so it also marks the current card as
        // read and restarts the timer.
        BackPageCommand = new DelegateCommand(async void () => {
            await NextPageAction(false);
        });

        NextPageCommand = new DelegateCommand(async void () => {
            await NextPageAction(true);
        });

        LikeCommand = new DelegateCommand(async void () => {
            await LikeAction();
        });

        MapDetailCommand = new DelegateCommand(async void () => {
            await RunSafe(MapDetailAction());
        });
    }

    public override void OnAppearing() {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }

    /// <summary>
    /// A Back navigation returns from the map detail page, which stopped the timer, so only the
    /// reset flag and the timer are restored. A New navigation loads everything.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters) {
        switch (parameters.GetNavigationMode()) {
            case NavigationMode.Back:
                IsReset = true;
                Timer?.Restart();
                break;
            case NavigationMode.New:
                await RunSafe(LoadPage());
                break;
        }
    }

    /// <summary>
    /// The timer stops on every exit, but "ResetCards" is added and the base method runs only after
    /// at least one card was marked as read.
    /// </summary>
    public override void OnNavigatedFrom(INavigationParameters parameters) {
        Timer?.Stop();
        if (!IsReload) {
            return;
        }
        parameters.Add("Action", "ResetCards");
        base.OnNavigatedFrom(parameters);
    }
    
    private async Task LoadPage() {
        // Each loader appends to its own collection, created in the constructor, so running them
        // in parallel does not mix results.
        await Task.WhenAll(LoadCategories(), LoadDailyCoupleUserActivities());
        if (DailyCoupleUserActivities.Count == 0) {
            await GoBackNotDailyCouple();
            return;
        }
        // On first load Position is still 0, so this checks whether the first card has a user
        // activity before anything is shown.
        UserActivityModel userActivities = DailyCoupleUserActivities[Position].UserActivity;

        if (userActivities == null) {
            await GoBackNotDailyCouple();
            return;
        }
        CurrentCategory = Categories.Find(x => x.Id == userActivities?.Activity?.Category);
        TotalPages = DailyCoupleUserActivities.Count;

        // Moves to the card after the last seen one. For example, Seen flags [true, true, false]
        // give index 1, so Position becomes 2. When the last seen card is the final card, Position
        // is left unchanged.
        MainThread.BeginInvokeOnMainThread(() => {
            if (DailyCoupleUserActivities.All(x => x.Seen)) {
                return;
            }
            DailyCoupleUserActivityModel seenActivity = DailyCoupleUserActivities.ToList().FindLast(x => x.Seen);
            if (seenActivity == null) {
                return;
            }
            int pos = DailyCoupleUserActivities.IndexOf(seenActivity);

            if (pos != TotalPages - 1) {
                Position = pos + 1;
            }
        });

        SetOptionSelectedByUsers();
        // Each tick takes the same path as the Next command, so a tick on the last card navigates
        // back.
        Timer = new DeviceTimer(async void () => {
            await NextPageAction(true);
        }, TimeSpan.FromMilliseconds(TimeToWait), false);
        Timer.Start();
    }

    private async Task LoadCategories() {
        IEnumerable<CategoryModel> categories = await _categorySource.GetCategories();
        if (categories == null) {
            return;
        }
        // If categories come back null the list stays empty, CurrentCategory resolves to null, and
        // MapDetailAction does nothing.
        Categories.AddRange(categories);
    }

    private async Task LoadDailyCoupleUserActivities() {
        List<DailyCoupleUserActivityModel> dailyCoupleUserActivities = (await _dailyCoupleActivitySource.Get()).ToList();
        DailyCoupleUserActivities.AddRange(dailyCoupleUserActivities);
    }

    /// <summary>
    /// The card being left is marked before Position moves. With TotalPages 3, forward from 1 goes
    /// to 2, and forward from 2 navigates back without resetting. Backward from 0 stays at 0 but
    /// still resets the text and restarts the timer.
    /// </summary>
    private async Task NextPageAction(bool forward) {
        MarkReadUserActivity(Position);
        if (forward) {
            if (Position == TotalPages - 1) {
                await GoBack(displayError: false);
                return;
            }
            if (Position != TotalPages - 1) {
                Position++;
            }
        } else { if (Position != 0) {
                Position--;
            } }

        ResetValues();
        SetOptionSelectedByUsers();
        Timer?.Restart();
    }

    /// <summary>
    /// Must run before SetOptionSelectedByUsers, because that method falls back on
    /// UserOptionSelected with ??. A value left from the previous card would otherwise become the
    /// new question.
    /// </summary>
    private void ResetValues() {
        CurrentQuestion = null;
        UserOptionSelected = null;
    }

    /// <summary>
    /// CurrentCategory is updated before the null checks, so cards without a user activity still
    /// refresh the category.
    /// </summary>
    private void SetOptionSelectedByUsers() {
        UserActivityModel userActivity = DailyCoupleUserActivities[Position].UserActivity;
        CurrentCategory = Categories.Find(x => x.Id == userActivity?.Activity?.Category);
        if (userActivity == null || User == null || userActivity.Activity == null) {
            return;
        }
        string optionSelected = SetOptionSelected(userActivity.Activity?.Options, userActivity.Answer);

        if (optionSelected != null) {
            // The option text is used as a format string, so a {0} placeholder in it receives the
            // user's first name.
            UserOptionSelected = string.Format(optionSelected, User.FirstName);
        }

        // With no resource type, only the question is set, and the formatted option stays as the
        // answer.
        if (userActivity.Activity?.EnumResourceType == null) {
            CurrentQuestion = userActivity.Activity?.CoupleQuestionWithName;
            return;
        }
        if (_activitiesWithNameCouple.Contains((TopicEnum)userActivity.Activity.EnumResourceType)) {
            CurrentQuestion = UserOptionSelected ?? userActivity.Activity?.QuestionWithName;
            UserOptionSelected = userActivity.Answer?.Response;
            return;
        }
        // Matching activities use the option as the question and OptionNameUser as the answer.
        // Image layouts use QuestionAnsweredWithName and keep the formatted option. Everything
        // else uses CoupleQuestionWithName.
        switch (userActivity.Activity?.EnumResourceType) {
            case TopicEnum.ActivitySelectAndMatchRelationship:
                CurrentQuestion = UserOptionSelected ?? userActivity.Activity?.QuestionWithName;
                UserOptionSelected = userActivity.Answer?.OptionNameUser;
                break;
            default: {
                if (userActivity.Activity is { LayoutOptionType: LayoutOptionTypeEnum.Image }) {
                    CurrentQuestion = userActivity.Activity.QuestionAnsweredWithName;
                    return;
                }
                CurrentQuestion = userActivity?.Activity?.CoupleQuestionWithName;
                break;
            }
        }
    }

    /// <summary>
    /// Answers are checked in priority order: the multi-select list, then the custom text, then the
    /// single selected id. Ids [4, 7] whose texts are "A" and "B" give "• A\n• B". An id with no
    /// matching option gives a bare "• ". An empty list gives an empty string, not null.
    /// </summary>
    private static string SetOptionSelected(List<OptionsModel> options, AnswerModel answer) {
        if (options == null || answer == null) {
            return null;
        }
        OptionsModel optionSelected;
        if (answer.SelectedOptions != null) {
            string userOptionSelected = "";
            int i = 0;

            foreach (int ans in answer.SelectedOptions) {
                optionSelected = options.Find(x => x.Id == ans);
                // Leaves the newline off the last bullet so the text has no trailing blank line.
                string lineBreak = i == answer.SelectedOptions.Count - 1 ? string.Empty : "\n";
                userOptionSelected += $"• {optionSelected?.OptionText}{lineBreak}";
                i++;
            }
            return userOptionSelected;
        }
        if (answer.CustomOption != null) {
            return answer.CustomOption;
        }
        optionSelected = options.Find(x => x.Id == answer.SelectedOption);

        return optionSelected?.OptionText;
    }

    /// <summary>
    /// Setting the flag to true and then back to false raises two change notifications, which the
    /// view can use as a short animation pulse.
    /// </summary>
    private async Task LikeAction() {
        AnimateHearts = true;
        UserActivityModel userActivity = DailyCoupleUserActivities[Position].UserActivity;
        AnimateHearts = !AnimateHearts;

        if (userActivity?.Answer == null) {
            return;
        }

        // A card that is already liked or has no answer makes no request.
        if (userActivity.Answer.Like == true) {
            return;
        }

        // The like flag is set locally only after the service reports success; a failure shows an
        // alert instead.
        if (await _userActivitySource.Like(userActivity.Id) && userActivity.Answer != null) {
            userActivity.Answer.Like = true;
            return;
        }
        await DisplayAlertPopup("", "");
    }

    private async Task MapDetailAction() {
        if (CurrentCategory == null) {
            return;
        }
        // Stopping the timer here keeps the pager from advancing while the map is open;
        // OnNavigatedTo restarts it on return.
        Timer?.Stop();
        await NavigationService.NavigateAsync("MapDetailPage", new NavigationParameters {
            { "Category", CurrentCategory }
        });
    }

    private void MarkReadUserActivity(int position) {
        DailyCoupleUserActivityModel dailyCoupleUserActivity = DailyCoupleUserActivities[position];

        // Cards that are already seen, or have no user activity, send no request and do not set
        // IsReload.
        if (dailyCoupleUserActivity.Seen || dailyCoupleUserActivity.UserActivity == null) {
            return;
        }
        // The request is fired without awaiting, so paging never waits on the network, and
        // IsReload is set whether or not it succeeds.
        Task.Run(async () => {
            await _dailyCoupleActivitySource.MarkAsRead(dailyCoupleUserActivity.UserActivity.Id, new Dictionary<string, object>{{"seen", true}});
        });
        IsReload = true;
    }

    /// <summary>
    /// Used when there are no cards or the first card has no user activity.
    /// </summary>
    private async Task GoBackNotDailyCouple() {
        await NavigationService.GoBackAsync(new NavigationParameters {
            { "DisplayMessageInApp", Translate.Text("YouAreUpToDate") }
        });
    }
}
