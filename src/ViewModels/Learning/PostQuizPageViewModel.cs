/*
 * Runs a quiz one question per page. On first navigation it takes a UserQuizModel from
 * "ObjectForDialog", fetches the user's stored answers, marks the matching options as selected,
 * and shows the first question. Position is the shared zero-based index. The Back and Next
 * commands change it, PositionChangedAction maps it to CurrentQuestion and IsFinishQuiz, and
 * CheckSelectedOptionAndUpdateProgress recomputes IsSelectedOption and ProgressQuiz from
 * CurrentQuestion. Choosing an option leaves it as the only selected one, sends it to the answer
 * source, and then advances. Moving forward from the last question navigates back with "IsAnswer"
 * true.
 */
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Models.Categories;
using velvivan.Models.Quiz.UserQuiz;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.Learning;

public class PostQuizPageViewModel : ViewModelBase
{
    private readonly IUserAnswerSource _userAnswerSource;

    /// <summary>
    /// This holds a copy of the fetched answers and is used only to pre-mark options in
    /// CalculatePreviousSelectedAnswers.
    /// </summary>
    private List<UserAnswerModel>? _userAnswers;

    private QuestionModel _currentQuestion;

    private CategoryModel _category;

    private UserQuizModel _userQuiz;

    /// <summary>
    /// InitializeQuiz appends to this collection instead of replacing it, so the list must start
    /// empty for TotalPages to match the quiz.
    /// </summary>
    private ObservableCollection<QuestionModel> _questions = new ObservableCollection<QuestionModel>();

    private bool _isFinishQuiz;

    private bool _isSelectedOption;

    private float _progressQuiz;

    private int _position;

    private int _totalPages;

    private DelegateCommand<AnswerQuizModel> _selectedAnswerCommand;

    private DelegateCommand _positionChangedCommand;

    private DelegateCommand _backPageCommand;

    private DelegateCommand _nextPageCommand;

    #region -Properties-

    private List<UserAnswerModel>? UserAnswers
    {
        get => _userAnswers;
        set => SetProperty(ref _userAnswers, value);
    }

    private QuestionModel CurrentQuestion
    {
        get => _currentQuestion;
        set => SetProperty(ref _currentQuestion, value);
    }

    public CategoryModel Category
    {
        get => _category;
        set => SetProperty(ref _category, value);
    }

    public ObservableCollection<QuestionModel> Questions
    {
        get => _questions;
        set => SetProperty(ref _questions, value);
    }

    public UserQuizModel UserQuiz
    {
        get => _userQuiz;
        set => SetProperty(ref _userQuiz, value);
    }

    public bool IsFinishQuiz
    {
        get => _isFinishQuiz;
        set => SetProperty(ref _isFinishQuiz, value);
    }

    public bool IsSelectedOption
    {
        get => _isSelectedOption;
        set => SetProperty(ref _isSelectedOption, value);
    }

    public float ProgressQuiz
    {
        get => _progressQuiz;
        set => SetProperty(ref _progressQuiz, value);
    }

    public int Position
    {
        get => _position;
        set => SetProperty(ref _position, value);
    }

    public int TotalPages
    {
        get => _totalPages;
        set => SetProperty(ref _totalPages, value);
    }

    public DelegateCommand<AnswerQuizModel> SelectedAnswerCommand
    {
        get => _selectedAnswerCommand;
        set => SetProperty(ref _selectedAnswerCommand, value);
    }

    public DelegateCommand PositionChangedCommand
    {
        get => _positionChangedCommand;
        set => SetProperty(ref _positionChangedCommand, value);
    }

    public DelegateCommand BackPageCommand
    {
        get => _backPageCommand;
        set => SetProperty(ref _backPageCommand, value);
    }

    public DelegateCommand NextPageCommand
    {
        get => _nextPageCommand;
        set => SetProperty(ref _nextPageCommand, value);
    }
    #endregion
    public PostQuizPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
        IPopupService popupService, IUserSource userSource, IUserAnswerSource userAnswerSource) : base(navigationService, eventAggregator, popupService, userSource)
    {
        _userAnswerSource = userAnswerSource;
        BackPageCommand = new DelegateCommand(async () => await MovePageAction(false));
        NextPageCommand = new DelegateCommand(async () => await MovePageAction(true));
        PositionChangedCommand = new DelegateCommand(PositionChangedAction);
        SelectedAnswerCommand = new DelegateCommand<AnswerQuizModel>(async (x) => await SelectedAnswerAction(x));
    }
    #region -Events-
    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }

    /// <summary>
    /// Only a new navigation loads the quiz. Returning to this page keeps the current questions,
    /// selections and Position.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        var navigationMode = parameters.GetNavigationMode();
        switch (navigationMode)
        {
            case NavigationMode.New:
                await RunSafe(LoadPage(parameters));
                break;
            case NavigationMode.Back:
                break;
        }
    }
    #endregion

    #region -Methods-

    private async Task LoadPage(INavigationParameters parameters)
    {
        // Category is read before the "ObjectForDialog" check, so it is set even when the page
        // then leaves.
        Category = NavigationUtil.GetValueNavigation<CategoryModel>("Category", parameters);

        if (parameters.ContainsKey("ObjectForDialog"))
        {
            UserQuiz = NavigationUtil.GetValueNavigation<UserQuizModel>("ObjectForDialog", parameters);
            await InitializeQuiz(UserQuiz);
        }
        else
            await GoBack(false, true);
    }

  
    private async Task InitializeQuiz(UserQuizModel userQuizModel)
    {
        // A missing quiz or question list closes the page through CloseAction, which sends
        // "IsAnswer" as false.
        if (userQuizModel?.Quiz?.Questions == null)
        {
            await CloseAction();
            return;
        }

        try
        {
            var userAnswers = await _userAnswerSource.GetUserAnswers(false);
            if (userAnswers == null)
            {
                await GoBack(false, true);
                return;
            }

            UserAnswers = new List<UserAnswerModel>(userAnswers);

            // The null-forgiving operator holds here because the check at the top of the method
            // returned early on null questions.
            foreach (var question in userQuizModel.Quiz.Questions!)
                Questions.Add(question);

            TotalPages = Questions.Count;

            CalculatePreviousSelectedAnswers();
            //FirstPage
            CurrentQuestion = Questions[0];
            CheckSelectedOptionAndUpdateProgress();
        }
        catch (Exception e)
        {
            LocalEnv.Instance.Log.Error("Exception in create question list in quiz: " + e.Message);
        }
    }

    /// <summary>
    /// Every stored answer is compared against every question's options by Id. For example, 3
    /// stored answers and 10 questions give 30 lookups, and each option found is marked Selected.
    /// Flags are only set, never cleared.
    /// </summary>
    private void CalculatePreviousSelectedAnswers()
    {
        if (UserAnswers == null)
            return;

        foreach (var userAnswer in UserAnswers)
        {
            foreach (var question in Questions)
            {
                var selectedAnswer = question.Answers?.Find(x => x.Id == userAnswer.Answer);
                if (selectedAnswer != null) selectedAnswer.Selected = true;
            }
        }
    }

    private void CheckSelectedOptionAndUpdateProgress()
    {
        if (CurrentQuestion?.Answers == null)
            return;

        IsSelectedOption = CurrentQuestion.Answers.Any(x => x.Selected);
        // The float cast avoids integer division. For example, Position 2 of 5 pages gives (2+1)/5
        // = 0.6, whereas integer math would give 0.
        ProgressQuiz = (Position + 1) / (float)TotalPages;
    }

    private async Task MovePageAction(bool forward)
    {
        if (forward)
        {
            // Next on the last index, for example Position 4 of 5, finishes the quiz instead of
            // moving past the end.
            if (IsFinishQuiz || Position == TotalPages - 1)
            {
                await CloseAction(isFinish: true);
                return;
            }

            Position++;
        }
        else
        {
            // Back on the first question does nothing, so Position never drops below 0.
            if (Position != 0)
                Position--;
        }

        // This reads CurrentQuestion, which only PositionChangedAction moves to the new Position.
        CheckSelectedOptionAndUpdateProgress();
    }

    private void PositionChangedAction()
    {
        CurrentQuestion = Questions[Position];
        // IsFinishQuiz becomes true exactly when the last question is shown.
        IsFinishQuiz = Position == TotalPages - 1;
    }

    private async Task SelectedAnswerAction(AnswerQuizModel answer)
    {
        if (answer?.Id == null || CurrentQuestion?.Answers == null)
            return;

        // Single choice: each option's Selected flag becomes whether its Id equals the chosen one,
        // which clears any earlier pick.
        foreach (var answerModel in CurrentQuestion.Answers)
            answerModel.Selected = answerModel.Id == answer.Id;

        // The page advances whether or not sending succeeded. MovePageAction may then recompute
        // IsSelectedOption from the Selected flags, replacing this value.
        IsSelectedOption = await SendSelectedAnswer(answer);
        await MovePageAction(true);
    }

    private async ValueTask<bool> SendSelectedAnswer(AnswerQuizModel answerModel)
    {
        try
        {
            // Without a loaded quiz there is no quiz Id to send, so this reports failure without
            // calling the source.
            if (UserQuiz?.Quiz == null)
                return false;

            await RunSafe(_userAnswerSource.CreateUserAnswers(answerModel, UserQuiz.Quiz.Id));
            return true;
        }
        catch (Exception exe)
        {
            // An exception reaching this point shows an information popup and is logged, and the
            // caller gets false.
            await PopupService.Show(new InformationPopup(new()
            {
                Title = Translate.Text("Information"),
                Message = Translate.Text("ErrorInRequest")
            }));
            LocalEnv.Instance.Log.Error("Exception in send answer selected: " + exe.Message);
            return false;
        }
    }

    private async Task CloseAction(bool isFinish = false)
    {
        // "IsAnswer" is true only when leaving forward from the last page. The early exit for a
        // quiz without questions passes false.
        await NavigationService.GoBackAsync(new NavigationParameters
        {
            { "IsAnswer", isFinish }
        });
    }
    #endregion
}
