/*
 * Runs a paged self-evaluation quiz for one category and submits the answers when the user moves
 * past the last question. A new navigation runs LoadPage, which reads the "Category" parameter,
 * fetches its questions and sets TotalPages. From then on, Back, Next and answer selection change
 * the inherited Position through NextPageAction. PositionChangedAction then reads Position to
 * choose CurrentQuestion, so Position, TotalPages and Category are shared state across all of
 * these methods. Moving forward from the last index calls SendQuizToBack, which posts every
 * selection, reloads the category and navigates back with it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Models.Activities;
using velvivan.Models.Categories;
using velvivan.Models.Quiz;
using velvivan.Models.SelfEvaluation;
using velvivan.Models.User;
using velvivan.Utils;

namespace velvivan.ViewModels.Journeys;

public class MapSelfEvaluationPageViewModel : QuizPageViewModel
{
    private readonly ICategorySource        _categorySource;
    private readonly ISelfEvaluationSources _selfEvaluationSources;
    
    private QuizQuestionModel?                    currentQuestion;
    private ObservableCollection<QuizQuestionModel>? questions;
    private DelegateCommand                       positionChangedCommand;
    private DelegateCommand<OptionsModel?>?       selectedAnswerCommand;

    public QuizQuestionModel? CurrentQuestion
    {
        get => currentQuestion;
        set
        {
            if (Equals(currentQuestion, value)) return;
            currentQuestion = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<QuizQuestionModel>? Questions
    {
        get => questions;
        set
        {
            if (Equals(questions, value)) return;
            questions = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand PositionChangedCommand
    {
        get => positionChangedCommand;
        set
        {
            if (Equals(positionChangedCommand, value)) return;
            positionChangedCommand = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand<OptionsModel?>? SelectedAnswerCommand
    {
        get => selectedAnswerCommand;
        set
        {
            if (Equals(selectedAnswerCommand, value)) return;
            selectedAnswerCommand = value;
            OnPropertyChanged();
        }
    }

    public MapSelfEvaluationPageViewModel(
        INavigationService navigationService,
        IEventAggregator eventAggregator,
        IPopupService popupService,
        IUserSource userSource,
        ICategorySource categorySource,
        ISelfEvaluationSources selfEvaluationSources)
        : base(navigationService, eventAggregator, popupService, userSource)
    {
        _categorySource        = categorySource;
        _selfEvaluationSources = selfEvaluationSources;
        
        // Both commands go through NextPageAction with isSendAnswer left true, so Next on the last
        // page submits the quiz.
        BackPageCommand = new DelegateCommand(async () => { await NextPageAction(false); });
        NextPageCommand = new DelegateCommand(async () => { await NextPageAction(true); });
        
        // The handler takes no argument, so it relies on Position having already been updated
        // before it runs.
        PositionChangedCommand = new DelegateCommand(PositionChangedAction);
        // Choosing an answer records it and advances, but it never submits, even on the last page.
        SelectedAnswerCommand = new DelegateCommand<OptionsModel?>(async x => { await SelectedAnswerAction(x); });
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        var mode = parameters.GetNavigationMode();
        // Questions load only on a new navigation, so returning to this page does not refetch them
        // or clear the selections.
        if (mode != NavigationMode.Back && mode == NavigationMode.New)
        {
            await RunSafe(LoadPage(parameters));
        }
    }

    private async Task LoadPage(INavigationParameters parameters)
    {
        // Without a category there is no quiz to load, so the page leaves at once.
        if (!parameters.ContainsKey("Category"))
        {
            await GoBack();
            return;
        }
        
        Category = parameters.GetValue<CategoryModel>("Category");

        var results = await RetrieveQuiz(Category.Id);
        Questions = new ObservableCollection<QuizQuestionModel>(results);

        // The first question is shown and IsSelectedOption and ProgressQuiz are set for it before
        // any position change happens.
        if (Questions != null && Questions.Any())
        {
            CurrentQuestion = Questions[0];
            CheckIfOptionSelected();
        }
    }

    private async Task<IEnumerable<QuizQuestionModel>> RetrieveQuiz(int categoryId)
    {
        // With no category this returns an empty list and leaves TotalPages unchanged.
        if (Category == null) return new List<QuizQuestionModel>();

        var questionsResponse = (await _selfEvaluationSources.GetQuestionsAsync(categoryId)).ToList();
            
        TotalPages = questionsResponse.Count;

        return questionsResponse;
    }

    private async Task NextPageAction(bool forward, bool isSendAnswer = true)
    {
        if (forward)
        {
            // For example, with 5 questions the last index is 4. Next at Position 4 submits, and
            // Next at 2 moves to 3. An answer chosen at 4 (isSendAnswer false) matches neither
            // branch, so the user must press Next to send.
            if (Position == TotalPages - 1 && isSendAnswer)
            {
                await RunSafe(SendQuizToBack());
            }
            else if (Position != TotalPages - 1)
            {
                Position++;
            }
        }
        else
        {
            // Back stops at index 0 instead of going negative.
            if (Position != 0)
            {
                Position--;
            }
        }
    }
    
    private void PositionChangedAction()
    {
        if (Questions == null) return;
        
        // Position is used directly as an index. NextPageAction keeps it between 0 and TotalPages
        // - 1.
        CurrentQuestion = Questions[Position];
        CheckIfOptionSelected();
        IsFinishQuiz = Position == TotalPages - 1;
    }
    
    private async Task SelectedAnswerAction(OptionsModel? options)
    {
        if (!options.Id.HasValue || 
            CurrentQuestion == null || 
            Questions == null) return;
        
        // The option id is stored on the question before advancing, so the answer survives leaving
        // the page.
        CurrentQuestion.UpdateResponse(options.Id.Value);
           
        CheckIfOptionSelected();
        
        await NextPageAction(true, isSendAnswer: false);
    }
    
    private void CheckIfOptionSelected()
    {
        if (CurrentQuestion?.InitialQuizOptions == null) return;
        
        IsSelectedOption = CurrentQuestion.InitialQuizOptions.Any(x => x.Selected);
        
        // The float cast avoids integer division. For example, Position 1 of 4 pages gives 2/4 =
        // 0.5 rather than 0.
        ProgressQuiz = (float)(Position + 1) / TotalPages;
    }
    
    private async Task SendQuizToBack()
    {
        if (Questions == null || Category == null) return;
        
        try
        {
            // Keys are question ids as strings. If two questions share an id, ToDictionary throws,
            // and the catch below handles it.
            var anwsers = Questions.ToDictionary(q => q.Id.ToString(), q => (object)q.GetSelection());
                
            await _selfEvaluationSources.SendAnswers(Category.Id, anwsers);

            // The category is fetched again so the previous page receives its state after the
            // answers are saved.
            Category = await _categorySource.GetCategory(Category.Id);

            // If the reload returns null, the user stays here and no alert is shown.
            if (Category == null) return;
            
            await NavigationService.GoBackAsync(new NavigationParameters
            {
                { "SelfEvaluationSent", true },
                { "Category", Category }
            });

        }
        catch (Exception exception)
        {
            // A failure in sending, reloading or navigating is logged and an alert is shown, and
            // the user stays on the quiz.
            LocalEnv.Instance.Log.Error($"Send InitialQuiz, Exception: {exception}");

            await DisplayAlertPopup();
        }
    }
}
