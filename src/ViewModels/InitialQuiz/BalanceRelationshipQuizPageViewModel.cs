/*
 * Drives a paged quiz: questions are fetched once on a New navigation, shown one at a time, and
 * all answers are submitted together from the last page. The back and next commands move Position
 * by one within 0..TotalPages - 1. PositionChangedCommand sets CurrentQuestion to the question at
 * Position and marks the last page through IsFinishQuiz. Choosing an option records it on the
 * current question and then advances, so answering the last question submits the quiz. After a
 * successful submission the page goes back and, while leaving, adds an action to the navigation
 * parameters so the previous page can reload.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.Activities;
using velvivan.Models.Dialogs;
using velvivan.Models.Quiz;
using velvivan.Models.Quiz.InitialQuiz;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.InitialQuiz
{
    public class BalanceRelationshipQuizPageViewModel : ViewModelBase
    {
        private readonly IInitialQuizSource _initialQuizSource;
        /// <summary>
        /// Zero-based index of the shown question; within this class only MovePageAction changes
        /// it, and it keeps the value between 0 and TotalPages - 1.
        /// </summary>
        private int _position;
        public int Position
        {
            get { return _position; }
            set
            {
                if (_position == value)
                {
                    return;
                }

                _position = value;
                OnPropertyChanged();
            }
        }
        private int _totalPages;
        public int TotalPages
        {
            get { return _totalPages; }
            set
            {
                if (_totalPages == value)
                {
                    return;
                }

                _totalPages = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// True only while Position is on the last question. PositionChangedAction sets it, and
        /// MovePageAction reads it to turn a forward move into a submission.
        /// </summary>
        private bool _IsFinishQuiz;
        public bool IsFinishQuiz
        {
            get { return _IsFinishQuiz; }
            set
            {
                if (_IsFinishQuiz == value)
                {
                    return;
                }

                _IsFinishQuiz = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Whether the current question already has a selected option; it is recomputed from the
        /// options on each page move and forced true when an option is chosen.
        /// </summary>
        private bool _IsSelectedOption;
        public bool IsSelectedOption
        {
            get { return _IsSelectedOption; }
            set
            {
                if (_IsSelectedOption == value)
                {
                    return;
                }

                _IsSelectedOption = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Fraction of the quiz reached, from 1/TotalPages on the first question up to 1 on the
        /// last.
        /// </summary>
        private float _progressQuiz;
        public float ProgressQuiz
        {
            get { return _progressQuiz; }
            set
            {
                if (_progressQuiz == value)
                {
                    return;
                }

                _progressQuiz = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// The Position setter does not update this; it follows Position only when
        /// PositionChangedCommand runs.
        /// </summary>
        private QuizQuestionModel _CurrentQuestion;
        public QuizQuestionModel CurrentQuestion
        {
            get { return _CurrentQuestion; }
            set
            {
                if (Equals(_CurrentQuestion, value))
                {
                    return;
                }

                _CurrentQuestion = value;
                OnPropertyChanged();
            }
        }
        private ObservableCollection<QuizQuestionModel> _Questions = new ObservableCollection<QuizQuestionModel>();
        public ObservableCollection<QuizQuestionModel> Questions
        {
            get { return _Questions; }
            set
            {
                if (Equals(_Questions, value))
                {
                    return;
                }

                _Questions = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _PositionChangedCommand;
        public DelegateCommand PositionChangedCommand
        {
            get { return _PositionChangedCommand; }
            set
            {
                if (Equals(_PositionChangedCommand, value))
                {
                    return;
                }

                _PositionChangedCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand<OptionsModel> _SelectedOptionCommand;
        public DelegateCommand<OptionsModel> SelectedOptionCommand
        {
            get { return _SelectedOptionCommand; }
            set
            {
                if (Equals(_SelectedOptionCommand, value))
                {
                    return;
                }

                _SelectedOptionCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _BackPageCommand;
        public DelegateCommand BackPageCommand
        {
            get { return _BackPageCommand; }
            set
            {
                if (Equals(_BackPageCommand, value))
                {
                    return;
                }

                _BackPageCommand = value;
                OnPropertyChanged();
            }
        }
        private DelegateCommand _NextPageCommand;
        public DelegateCommand NextPageCommand
        {
            get { return _NextPageCommand; }
            set
            {
                if (Equals(_NextPageCommand, value))
                {
                    return;
                }

                _NextPageCommand = value;
                OnPropertyChanged();
            }
        }


        public BalanceRelationshipQuizPageViewModel(
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            IPopupService popupService,
            IUserSource userSource,
            IInitialQuizSource initialQuizSource)
            : base(navigationService, eventAggregator, popupService, userSource)
        {
            _initialQuizSource = initialQuizSource;

            // Each command wraps an async method in an async lambda, so Execute returns before the
            // awaited work finishes.
            BackPageCommand = new DelegateCommand(async () => await MovePageAction(false));
            NextPageCommand = new DelegateCommand(async () => await MovePageAction(true));
            PositionChangedCommand = new DelegateCommand(PositionChangedAction);
            SelectedOptionCommand = new DelegateCommand<OptionsModel>(async x => await SelectedOptionAction(x));
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
        }

        /// <summary>
        /// The reload action is added and base.OnNavigatedFrom is called only after SendInitialQuiz
        /// has set IsAnswer; if the quiz was not submitted, the method returns before the base
        /// call.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (!IsAnswer)
            {
                return;
            }

            parameters.Add("Action", "ReloadBalanceRelationship");
            base.OnNavigatedFrom(parameters);
        }

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            NavigationMode mode = parameters.GetNavigationMode();

            // Nothing loads on a Back navigation. Questions are fetched only when the navigation
            // mode is New.
            if (mode == NavigationMode.Back)
            {
            }
            else if (mode == NavigationMode.New)
            {
                await RunSafe(LoadPage());
            }
        }

        private async Task LoadPage()
        {
            // An empty result sends the user back at once and leaves Questions empty and
            // TotalPages at 0.
            var listQuestions = (await _initialQuizSource.Get(false)).ToList();
            if (!listQuestions.Any())
            {
                await GoBack(false, true);
                return;
            }

            Questions = new ObservableCollection<QuizQuestionModel>(listQuestions);
            TotalPages = Questions.Count;
            // Starts on the first question while Position still holds its default of 0, so the
            // progress computed next is 1/TotalPages, for example 0.2 for five questions.
            CurrentQuestion = Questions[0];
            CheckSelectedOptionAndUpdateProgress();
        }

        /// <summary>
        /// A forward move on the last page submits when IsFinishQuiz is set and otherwise returns
        /// without refreshing. A backward move on the first page leaves Position at 0 but still
        /// refreshes the selection flag and progress.
        /// </summary>
        private async Task MovePageAction(bool forward)
        {
            if (forward)
            {
                if (IsFinishQuiz)
                {
                    await SendQuizToBack();
                    return;
                }
                else if (Position == TotalPages - 1)
                    return;
                else if (Position != TotalPages - 1)
                    Position++;
            }
            else if (Position != 0)
                Position--;

            CheckSelectedOptionAndUpdateProgress();
        }

        private void CheckSelectedOptionAndUpdateProgress()
        {
            // With no current question or no options, neither IsSelectedOption nor ProgressQuiz
            // changes; this is the case before the questions load.
            if (CurrentQuestion?.InitialQuizOptions == null)
                return;

            IsSelectedOption = CurrentQuestion.InitialQuizOptions.Any(x => x.Selected == true);
            // Example: Position 2 with TotalPages 5 gives (2 + 1) / 5 = 0.6.
            ProgressQuiz = ((float)Position + 1) / (float)TotalPages;
        }

        private async Task SendQuizToBack()
        {
            // When IsConnectionInternet returns false, nothing is sent and the user stays on the
            // last page.
            if (!IsConnectionInternet())
                return;

            // Builds one entry per question, keyed by its Id as text and valued by GetSelection.
            // ToDictionary throws if two questions share an Id, and this step runs outside
            // RunSafe.
            var dictionary = Questions.ToDictionary(question => question.Id.ToString(), question => (object)question.GetSelection());
            await RunSafe(SendInitialQuiz(dictionary));
        }

        private void PositionChangedAction()
        {
            // Indexes Questions directly, so Position must already lie within the loaded list when
            // the command fires.
            CurrentQuestion = Questions[Position];
            IsFinishQuiz = Position == TotalPages - 1;
        }

        /// <summary>
        /// A null option, or one without an Id, records nothing, yet IsSelectedOption is still set
        /// and the page still advances; on the last question that advance becomes the submission.
        /// </summary>
        private async Task SelectedOptionAction(OptionsModel option)
        {
            if (option?.Id != null)
            {
                CurrentQuestion?.UpdateResponse(option.Id.Value);
            }
            IsSelectedOption = true;
            await MovePageAction(true);
        }

        private async Task SendInitialQuiz(Dictionary<string, object> answer)
        {
            // Respond reports success as a bool; on false, an information popup is shown and the
            // quiz page stays open.
            var result = await _initialQuizSource.Respond(answer);
            if (!result)
            {
                await PopupService.Show(new InformationPopup(new PopupParameters
                {
                    Title = Translate.Text("Information"),
                    Message = Translate.Text("ErrorInRequest")
                }));

                return;
            }

            // IsAnswer must be set before GoBack so that OnNavigatedFrom, which runs while
            // leaving, adds the reload action.
            IsAnswer = true;
            await GoBack(false, false);
        }
    }
}
