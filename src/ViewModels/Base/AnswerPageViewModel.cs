/*
 * Shows one answered activity for the current user and their partner, lets the user like an
 * answer, and sends the partner a reminder. On a New navigation, LoadPage reads optional
 * parameters (Category, Dating, IsAnswerCouple, UserMap), then fetches the activity by the passed
 * UserActivity's Id or by ObjectId, and sets Title last. LoadUserActivitiesList fetches the
 * activity for the current User and calls SetOptionSelectedByUsers, which formats both answers as
 * text through SetOptionSelected. IsFromNotification decides whose answer LikeAction likes.
 * NotifyCoupleAction sends nothing unless User, its CoupleInfo, UserMap, UserActivity and Category
 * are all set.
 */
using System.ComponentModel;
using System;
using System.Collections.Generic;
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.Activities;
using velvivan.Models.Categories;
using velvivan.Models.Notification;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.Models.UserMaps;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Libraries.i18n;
using Microsoft.AppCenter.Crashes;
using System.Threading.Tasks;
using velvivan.Utils;

namespace velvivan.ViewModels.Base;

public class AnswerPageViewModel : ViewModelBase
{
    private readonly ICategorySource _categorySource;
    private readonly IUserActivitySource _userActivitySource;
    private readonly INotificationSource _notificationSource;

    /// <summary>
    /// This is set only from the "UserMap" parameter. While it is null, NotifyCoupleAction returns
    /// without sending anything.
    /// </summary>
    private UserMapsModel _userMap;
    /// <summary>
    /// Holds the last argument that TabChangeAnswerCommand received. It starts null, so the first
    /// call with any non-null value toggles the tab.
    /// </summary>
    private string _isMeAnswerTabActiveString;
    private CategoryModel _category;
    private UserActivityModel _userActivity;
    private bool _animateHearts;
    private bool _datingCard;
    private bool _isAnswerCouple;
    private bool _isFromNotification;
    /// <summary>
    /// This value is flipped by TabChangeAnswerAction and is never read from the command argument.
    /// It starts false.
    /// </summary>
    private bool _isMeAnswerTabActive;
    private string _coupleOptionSelected;
    private string _title;
    private string _userOptionSelected;
    private DelegateCommand _likeCommand;
    private DelegateCommand _notifyCoupleCommand;

    private UserMapsModel UserMap
    {
        get => _userMap;
        set
        {
            if (Equals(_userMap, value))
                return;

            _userMap = value;
            OnPropertyChanged();
        }
    }

    private string IsMeAnswerTabActiveString
    {
        get => _isMeAnswerTabActiveString;
        set
        {
            if (string.Equals(_isMeAnswerTabActiveString, value, StringComparison.Ordinal))
                return;

            _isMeAnswerTabActiveString = value;
            OnPropertyChanged();
        }
    }

    public CategoryModel Category
    {
        get => _category;
        set
        {
            if (Equals(_category, value))
                return;

            _category = value;
            OnPropertyChanged();
        }
    }

    public UserActivityModel UserActivity
    {
        get => _userActivity;
        set
        {
            if (Equals(_userActivity, value))
                return;

            _userActivity = value;
            OnPropertyChanged();
        }
    }

    public bool AnimateHearts
    {
        get => _animateHearts;
        set
        {
            if (_animateHearts == value)
                return;

            _animateHearts = value;
            OnPropertyChanged();
        }
    }

    public bool DatingCard
    {
        get => _datingCard;
        set
        {
            if (_datingCard == value)
                return;

            _datingCard = value;
            OnPropertyChanged();
        }
    }

    public bool IsAnswerCouple
    {
        get => _isAnswerCouple;
        set
        {
            if (_isAnswerCouple == value)
                return;

            _isAnswerCouple = value;
            OnPropertyChanged();
        }
    }

    public bool IsFromNotification
    {
        get => _isFromNotification;
        set
        {
            if (_isFromNotification == value)
                return;

            _isFromNotification = value;
            OnPropertyChanged();
        }
    }

    public bool IsMeAnswerTabActive
    {
        get => _isMeAnswerTabActive;
        set
        {
            if (_isMeAnswerTabActive == value)
                return;

            _isMeAnswerTabActive = value;
            OnPropertyChanged();
        }
    }

    public string CoupleOptionSelected
    {
        get => _coupleOptionSelected;
        set
        {
            if (string.Equals(_coupleOptionSelected, value, StringComparison.Ordinal))
                return;

            _coupleOptionSelected = value;
            OnPropertyChanged();
        }
    }

    public string Title
    {
        get => _title;
        set
        {
            if (string.Equals(_title, value, StringComparison.Ordinal))
                return;

            _title = value;
            OnPropertyChanged();
        }
    }

    public string UserOptionSelected
    {
        get => _userOptionSelected;
        set
        {
            if (string.Equals(_userOptionSelected, value, StringComparison.Ordinal))
                return;

            _userOptionSelected = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand LikeCommand
    {
        get => _likeCommand;
        set
        {
            if (Equals(_likeCommand, value))
                return;

            _likeCommand = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand NotifyCoupleCommand
    {
        get => _notifyCoupleCommand;
        set
        {
            if (Equals(_notifyCoupleCommand, value))
                return;

            _notifyCoupleCommand = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand<string> TabChangeAnswerCommand { get; }

    public AnswerPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
            IPopupService popupService, IUserSource userSource, ICategorySource categorySource,
            IUserActivitySource userActivitySource, INotificationSource notificationSource) :
        base(navigationService, eventAggregator, popupService, userSource)
    {
        _categorySource = categorySource;
        _userActivitySource = userActivitySource;
        _notificationSource = notificationSource;
        TabChangeAnswerCommand = new DelegateCommand<string>(TabChangeAnswerAction);
        // The async lambdas run as async void, so the command returns before the notification or
        // like request finishes.
        NotifyCoupleCommand = new DelegateCommand(async () => await NotifyCoupleAction());
        LikeCommand = new DelegateCommand(async () => await LikeAction());
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        if (parameters.GetNavigationMode() != NavigationMode.New)
            return;
        await RunSafe(LoadPage(parameters));
    }

    private async Task LoadPage(INavigationParameters parameters)
    {
        if (parameters.ContainsKey("Category"))
            Category = parameters.GetValue<CategoryModel>("Category");
        if (parameters.ContainsKey("Dating"))
            DatingCard = parameters.GetValue<bool>("Dating");
        if (parameters.ContainsKey("IsAnswerCouple"))
        {
            // IsFromNotification takes the same parameter value as IsAnswerCouple. That value
            // later chooses which answer LikeAction likes.
            IsAnswerCouple = parameters.GetValue<bool>("IsAnswerCouple");
            // The title is cleared here. The step at the end of LoadPage sets it again unless
            // DatingCard is set, and in that case LoadUserActivitiesList sets it.
            Title = string.Empty;
            IsFromNotification = parameters.GetValue<bool>("IsAnswerCouple");
        }
        if (parameters.ContainsKey("UserMap"))
            UserMap = parameters.GetValue<UserMapsModel>("UserMap");

        if (parameters.ContainsKey("UserActivity"))
        {
            // Only the Id of the passed model is used. The activity is fetched again for the
            // current User.
            var userActivity = parameters.GetValue<UserActivityModel>("UserActivity");
            await LoadUserActivitiesList(userActivity.Id);
        }
        else if (parameters.ContainsKey("ObjectId"))
        {
            var objectId = parameters.GetValue<int>("ObjectId");
            await LoadUserActivitiesList(objectId);
            // On the ObjectId path, a category found from the activity replaces any "Category"
            // parameter.
            if (UserActivity?.Activity?.Category != null)
                Category = await _categorySource.GetCategory(UserActivity.Activity.Category.Value);
            // The grey placeholder keeps Category non-null, so NotifyCoupleAction can still read
            // PrimaryColor.
            if (Category == null)
                Category = new CategoryModel { PrimaryColor = "#A3A3A3" };
        }
        // Runs after the loads; a dating card keeps its topic title, otherwise the title is the
        // category name (null when there is no category).
        if (!DatingCard)
            Title = Category?.Name;
    }

    private async Task LoadUserActivitiesList(int id)
    {
        // A fetch cannot be scoped without a User. The error is reported to App Center and the
        // page goes back, leaving UserActivity unchanged.
        if (User == null)
        {
            Crashes.TrackError(new Exception("User is null in AnswerPageViewModel"));
            await GoBack();
            return;
        }

        UserActivity = await _userActivitySource.Get(id, User);
        // This depends on DatingCard being assigned before the load, which the order of steps in
        // LoadPage ensures.
        if (DatingCard)
            Title = UserActivity.Activity?.Topic?.Name;
        SetOptionSelectedByUsers();
    }

    private void SetOptionSelectedByUsers()
    {
        if (UserActivity == null || User == null)
            return;

        // For a completed activity that has a partner activity, only the partner's IsAnswered flag
        // matters. No answer text is built.
        if (UserActivity.Activity?.EnumResourceType == TopicEnum.ActivityComplete &&
            UserActivity.CoupleUserActivity != null)
        {
            IsAnswerCouple = UserActivity.CoupleUserActivity.IsAnswered;
            return;
        }

        var userAnswer = UserActivity.Activity?.Options;
        var selectedOptionUser = SetOptionSelected(userAnswer, UserActivity.Answer);

        // In select-and-match activities, both users pick from the same activity, so the partner's
        // selected ids are looked up in the user's own option list. Other types look them up in
        // the partner activity's options.
        var coupleAnswer = UserActivity.Activity?.EnumResourceType == TopicEnum.ActivitySelectAndMatchRelationship
            ? userAnswer
            : UserActivity.CoupleUserActivity?.Activity?.Options;
        var selectedOptionCouple =
            SetOptionSelected(coupleAnswer, UserActivity.CoupleUserActivity?.Answer);

        // The option text is used as a format string. {0} becomes the partner's name in the user's
        // answer and the user's first name in the partner's answer, so with CoupleName X, "{0}
        // cooks" becomes "X cooks".
        if (selectedOptionUser != null)
            UserOptionSelected = string.Format(selectedOptionUser, User.CoupleName);
        if (selectedOptionCouple != null)
        {
            CoupleOptionSelected = string.Format(selectedOptionCouple, User.FirstName);
            // IsAnswerCouple is set true only when the partner's answer turns into text. This
            // method never sets it back to false.
            IsAnswerCouple = true;
        }
    }

    /// <summary>
    /// An answer is read in this order: the multi-select list, then free custom text, then the
    /// single SelectedOption id. It returns null when options or answer is null.
    /// </summary>
    private static string SetOptionSelected(List<OptionsModel> options, AnswerModel answer)
    {
        if (options == null || answer == null)
            return null;

        if (answer.SelectedOptions != null)
        {
            var selectedOption = "";
            var index = 0;
            foreach (var ans in answer.SelectedOptions)
            {
                var option = options.Find(x => x.Id == ans);
                // Lines are separated by newlines with none after the last. For example, ids [3,
                // 7] with texts "A" and "B" give "• A\n• B". An id with no matching option yields
                // just "• ".
                var finalTerminal = index == answer.SelectedOptions.Count - 1 ? string.Empty : "\n";
                selectedOption = $"{selectedOption}• {option?.OptionText}{finalTerminal}";
                index++;
            }

            return selectedOption;
        }

        if (answer.CustomOption != null)
            return answer.CustomOption;

        var answerOption = options.Find(x => x.Id == answer.SelectedOption);
        return answerOption?.OptionText;
    }

    private void TabChangeAnswerAction(string isMeAnswerTabActive)
    {
        // Repeated taps on the same tab change nothing. Because the flag is toggled instead of
        // derived from the argument, it stays in step only when the view alternates between two
        // values.
        if (isMeAnswerTabActive == IsMeAnswerTabActiveString)
            return;

        IsMeAnswerTabActive = !IsMeAnswerTabActive;
        IsMeAnswerTabActiveString = isMeAnswerTabActive;
    }

    private async Task NotifyCoupleAction()
    {
        if (User == null || UserMap == null || UserActivity == null || User.CoupleInfo == null || Category == null)
            return;

        // The recipient is the partner's user id, and InstanceId is the partner's user map id.
        // Each falls back to 0 when null.
        var requestNotification = new NotificationModel
        {
            Code = "010I",
            UserIdToSendNotification = User?.CoupleInfo?.Id ?? 0,
            InstanceId = UserMap.CoupleUsermapId ?? 0,
            Color = Category.PrimaryColor,
            UserMap = UserMap.Id,
            UserActivity = UserActivity.Id
        };

        // On failure the page stays open and shows an error. On success it goes back and passes a
        // message for the previous page to display.
        var notification = await _notificationSource.SendNotificationAsync(requestNotification);
        if (!notification)
        {
            DisplaySnackBar(Translate.Text("ErrorInRequest"));
            return;
        }

        var navigationParameters = new NavigationParameters
        {
            { "DisplayMessageInApp", Translate.Text("ReminderHasBeenSuccessfullySent") }
        };
        await NavigationService.GoBackAsync(navigationParameters);
    }

    private async Task LikeAction()
    {
        // The flag is set true and then false straight away, so each tap raises two changes and
        // always ends on false. Because it ends on false, the next tap can raise true again.
        AnimateHearts = true;
        AnimateHearts = !AnimateHearts;
        if (IsFromNotification)
        {
            if (UserActivity?.Answer == null)
                return;

            // An answer that is already liked returns here without a request, so it is never liked
            // twice.
            if (UserActivity.Answer.Like.GetValueOrDefault())
                return;

            // The local Like flag is set only when the service returns true. A false result falls
            // through to the error message at the end.
            if (await _userActivitySource.Like(UserActivity.Id) && UserActivity.Answer != null)
            {
                UserActivity.Answer.Like = true;
                return;
            }
        }
        else
        {
            if (UserActivity?.CoupleUserActivity?.Answer == null)
                return;
            if (UserActivity.CoupleUserActivity.Answer.Like.GetValueOrDefault())
                return;

            if (await _userActivitySource.Like(UserActivity.CoupleUserActivity.Id) &&
                UserActivity.CoupleUserActivity.Answer != null)
            {
                UserActivity.CoupleUserActivity.Answer.Like = true;
                return;
            }
        }

        // This is reached only after a like request returns false, or after the answer becomes
        // null while that request is running.
        DisplaySnackBar(Translate.Text("ErrorInRequest"));
    }
}
