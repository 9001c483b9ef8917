/*
 * Runs an initial quiz for one user map as a paged sequence of activities, then posts the chosen
 * options and goes back with "ResponseSent" set to true. A new navigation requires "UserMapId" and
 * "Category", fetches the activities, sets TotalPages, and for relationship-match activities
 * replaces the options with two entries built from the user and their partner. Next and Back move
 * Position, and within this class CurrentUserActivity, progress and IsFinishQuiz follow Position
 * only when PositionChangedCommand runs. Tapping an option selects it exclusively and advances,
 * but only Next on the last page submits.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.Activities;
using velvivan.Models.Categories;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.Utils;

namespace velvivan.ViewModels.Journeys;

public class MapNewInitialQuizPageViewModel : QuizPageViewModel
{
    private readonly IUserActivitiesSource _userActivities;
    
    private UserActivityModel? CurrentUserActivity
    {
        get => _currentUserActivity;
        set
        {
            if (Equals(_currentUserActivity, value))
                return;
            _currentUserActivity = value;
            OnPropertyChanged(nameof(CurrentUserActivity));
        }
    }
    
    private int UserMapId 
    {
        get => _userMapId;
        set
        {
            if(_userMapId == value)
                return;
            _userMapId = value;
            OnPropertyChanged(nameof(UserMapId));
        }
    }
    
    /// <summary>
    /// Kept in server order, and indexed by Position in PositionChangedAction.
    /// </summary>
    public List<UserActivityModel>? InitialQuizUserActivityList
    {
        get => _initialQuizUserActivityLis;
        set
        {
            if (Equals(_initialQuizUserActivityLis, value))
                return;
            _initialQuizUserActivityLis = value;
            OnPropertyChanged(nameof(InitialQuizUserActivityList));
        }
    }
    
    private UserActivityModel? _currentUserActivity;
    private int _userMapId;
    private List<UserActivityModel>? _initialQuizUserActivityLis;

    public DelegateCommand PositionChangedCommand
    {
        get => _positionChangedCommand;
        set
        {
            if (Equals(_positionChangedCommand, value))
                return;
            _positionChangedCommand = value;
            OnPropertyChanged(nameof(PositionChangedCommand));
        }
    }

    private DelegateCommand? _positionChangedCommand;

    public DelegateCommand<OptionsModel> OptionSelectedCommand { get; }
        
    public MapNewInitialQuizPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
        IPopupService popupService, IUserSource userSource, IUserActivitiesSource userActivities) : base(
        navigationService, eventAggregator,popupService, userSource)
    {
        _userActivities = userActivities;
        // Back and Next share NextPageAction. The direction flag decides whether Position
        // decrements, increments or submits.
        BackPageCommand = new DelegateCommand(async () => await NextPageAction(false));
        NextPageCommand = new DelegateCommand(async () => await NextPageAction(true));
        OptionSelectedCommand = new DelegateCommand<OptionsModel>(async x => await SelectOptionAction(x));
        PositionChangedCommand = new DelegateCommand(PositionChangedAction);
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }

    /// <summary>
    /// Only new navigations load, so returning to this page keeps the current answers.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        if(parameters.GetNavigationMode() == NavigationMode.New)
            await RunSafe(LoadPage(parameters));
    }

    private async Task LoadPage(INavigationParameters parameters)
    {
        if (!parameters.ContainsKey("UserMapId") || !parameters.ContainsKey("Category"))
        {
            await GoBack(false);
            return;
        }
        UserMapId = parameters.GetValue<int>("UserMapId");
        Category = parameters.GetValue<CategoryModel>("Category");
        await GetInitialQuiz(UserMapId);
    }

    /// <summary>
    /// An empty quiz leaves the page instead of showing an empty first page.
    /// </summary>
    private async Task GetInitialQuiz(int userMapId)
    {
        var quiz = (await RetrieveQuiz(userMapId)).ToList();
        InitialQuizUserActivityList = UpdateOptions(quiz);
        if (InitialQuizUserActivityList.Any())
        {
            CurrentUserActivity = InitialQuizUserActivityList[0];
            CheckIfOptionSelected();
        }
        else
            await GoBack(false);
    }

    private async Task<IEnumerable<UserActivityModel>> RetrieveQuiz(int userMapId)
    {
        var quiz = await _userActivities.GetInitialQuizActivityById(userMapId);
        var userActivityModels = quiz.ToList();
        // TotalPages is set before any page is shown because CheckIfOptionSelected divides by it
        // and the paging bounds use it.
        TotalPages = userActivityModels.Count;
        return userActivityModels;
    }
    
    /// <summary>
    /// Mutates the activities in place. Each ActivitySelectAndMatchRelationship activity gets
    /// exactly two options: the user and the couple, with option ids taken from their user ids.
    /// Other activities keep their server options.
    /// </summary>
    private List<UserActivityModel> UpdateOptions(List<UserActivityModel> userActivityList)
    {
        foreach (var userActivity in userActivityList)
        {
            if (userActivity.Activity is not {EnumResourceType:  TopicEnum.ActivitySelectAndMatchRelationship })
                continue;
            var options = new List<OptionsModel>
            {
                new()
                {
                    Id = User?.Id,
                    OptionText = User?.FirstName,
                    Image = User?.UserAvatar,
                    ActivityId =  userActivity.Activity.Id,
                    ShowImage = true
                },
                new()
                {
                    Id = User?.CoupleInfo?.Id,
                    OptionText = User?.CoupleInfo?.FirstName,
                    Image = User?.CoupleImage,
                    ActivityId =  userActivity.Activity.Id,
                    ShowImage = true
                }
            };
            userActivity.Activity.Options = options;
        }
        return userActivityList;
    }

    private void CheckIfOptionSelected()
    {
        // Activities without options leave IsSelectedOption and ProgressQuiz at their previous
        // values.
        if(CurrentUserActivity?.Activity?.Options is null)
            return;
        IsSelectedOption = CurrentUserActivity?.Activity?.Options?.Any(x => x.Selected) ?? false;
        // For example, Position 0 of TotalPages 4 gives 0.25, and the last page gives 1.
        ProgressQuiz = (float)(Position + 1) / TotalPages;
    }
    
    /// <summary>
    /// With TotalPages 3 and Position 2, Next submits the answers, while an option tap
    /// (isSendAnswer false) does nothing further. Back stops at Position 0.
    /// </summary>
    private async Task NextPageAction(bool forward, bool isSendAnswer = true)
    {
        if (forward)
        {
            if (Position == TotalPages - 1 && isSendAnswer)
                await RunSafe(SendQuizToBack());
            else if(Position != TotalPages - 1)
                Position++;
        }
        else
        {
            if (Position != 0)
                Position--;
        }
    }

    private void PositionChangedAction()
    {
        if(InitialQuizUserActivityList is null)
            return;
        CurrentUserActivity = InitialQuizUserActivityList[Position];
        CheckIfOptionSelected();
        IsFinishQuiz = Position == TotalPages - 1;
    }
    
    private async Task SelectOptionAction(OptionsModel? optionsModel)
    {
        if(CurrentUserActivity is null)
            return;
        
        var currentActivity = CurrentUserActivity.Activity;
        // The tapped option is matched by Id. Nothing is re-marked when no option matches or the
        // matched Id is 0.
        var optionSelected =
            currentActivity?.Options?.Find(option => option.Id == optionsModel.Id);
        if(optionSelected is not null && optionSelected.Id != 0)
            currentActivity?.Options?.ForEach(option =>
            {
                if(currentActivity.EnumResourceType == TopicEnum.ActivitySelectAndMatchRelationship)
                {
                    // For relationship-match activities, the tapped option must also belong to
                    // this activity; otherwise every option keeps its state.
                    if(currentActivity.Id != optionsModel.ActivityId)
                        return;
                    // Selection is exclusive: each option's Selected becomes true only when its Id
                    // matches the tapped one.
                    option.Selected = option.Id == optionsModel.Id;
                }
                else
                    option.Selected = option.Id == optionsModel.Id;
            });
        CheckIfOptionSelected();
        // Advances without submitting, so the last question still needs an explicit Next.
        await NextPageAction(true, false);
    }
    
    private async Task SendQuizToBack()
    {
        var responseObject = CreateInitialQuizAnswerObject();
        var isSuccessful = await _userActivities.PostInitialQuizByAnswer(UserMapId, responseObject);
        // On failure the user sees the general error and stays on the quiz with their answers
        // intact.
        if (!isSuccessful)
        {
            await DisplayAlertPopup(string.Empty, AppConstants.GeneralErrorMessage);
            return;
        }
            
        var parameters = new NavigationParameters 
        {
            { "ResponseSent", true },
        };

        // "ResponseSent" = true tells MapDetailPageViewModel's back-navigation handling to reload
        // the maps.
        await NavigationService.GoBackAsync(parameters);
    }

    /// <summary>
    /// Produces {"activities": [{"id": activity id, "answer": {"couple_selected_option": selected
    /// option id}}]}. An activity with no selection sends 0, and a null list yields an empty
    /// dictionary without "activities".
    /// </summary>
    private Dictionary<string, object> CreateInitialQuizAnswerObject()
    {
        var responseObject = new Dictionary<string, object>();
        var activities = new List<Dictionary<string, object>>();
       
        if(InitialQuizUserActivityList is null)
            return responseObject;
        
        foreach (var userActivity in InitialQuizUserActivityList)
        {
            var currentUserActivity = new Dictionary<string, object>();
            var currentAnswers = new Dictionary<string, object>();
            var optionSelected = userActivity.Activity?.Options?.Find(option => option.Selected);
            currentAnswers.Add("couple_selected_option", optionSelected?.Id ?? 0);          
            currentUserActivity.Add("id", userActivity.Id);
            currentUserActivity.Add("answer", currentAnswers);
            activities.Add(currentUserActivity);
        }
        responseObject.Add("activities", activities);
        return responseObject;
    }
}
