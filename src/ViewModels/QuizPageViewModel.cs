/*
 * Holds bindable state for a quiz screen: the category, the finish and selection flags, progress,
 * the current position, the page count and the back/next commands. Each setter ignores an equal
 * value and raises a change notification otherwise, so bound views refresh only on real changes.
 * Nothing in the class sets these values or links them to each other. The constructor only passes
 * services to the base class, so both commands stay null until something outside assigns them.
 */
using Microsoft.Maui.Networking;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.Categories;
using velvivan.Models.User;

namespace velvivan.ViewModels
{
    public class QuizPageViewModel : ViewModelBase
    {
        private CategoryModel _category;

        private bool _isFinishQuiz;
        private bool _isSelectedOption;
        private float _progressQuiz;
        private int _position;
        private int _totalPages;
        private DelegateCommand _backPageCommand;
        private DelegateCommand _nextPageCommand;

        public CategoryModel Category
        {
            get => _category;
            set
            {
                // Object.Equals(object, object) handles null on either side. It uses
                // CategoryModel's own Equals if that type overrides it, and reference equality
                // otherwise.
                if (Equals(_category, value)) return;
                _category = value;
                OnPropertyChanged(nameof(Category));
            }
        }

        public bool IsFinishQuiz
        {
            get => _isFinishQuiz;
            set
            {
                if (_isFinishQuiz == value) return;

                _isFinishQuiz = value;
                OnPropertyChanged(nameof(IsFinishQuiz));
            }
        }
        public bool IsSelectedOption
        {
            get => _isSelectedOption;
            set
            {
                if (_isSelectedOption == value) return;

                _isSelectedOption = value;
                OnPropertyChanged(nameof(IsSelectedOption));
            }
        }

        public float ProgressQuiz
        {
            get => _progressQuiz;
            set
            {
                // The comparison is exact, so even a tiny difference such as 0.5f against 0.50001f
                // raises a notification.
                if (_progressQuiz == value) return;

                _progressQuiz = value;
                OnPropertyChanged(nameof(ProgressQuiz));
            }
        }

        public int Position
        {
            get => _position;
            set
            {
                // There is no range check, so Position is not held to 0..TotalPages and any int is
                // stored.
                if (_position == value) return;

                _position = value;
                OnPropertyChanged(nameof(Position));
            }
        }

        public int TotalPages
        {
            get => _totalPages;
            set
            {
                if (_totalPages == value) return;

                _totalPages = value;
                OnPropertyChanged(nameof(TotalPages));
            }
        }

        public DelegateCommand BackPageCommand
        {
            get => _backPageCommand;
            set
            {
                if (Equals(_backPageCommand, value)) return;
                _backPageCommand = value;
                OnPropertyChanged(nameof(BackPageCommand));
            }
        }

        public DelegateCommand NextPageCommand
        {
            get => _nextPageCommand;
            set
            {
                if (Equals(_nextPageCommand, value)) return;
                _nextPageCommand = value;
                OnPropertyChanged(nameof(NextPageCommand));
            }
        }

        /// <summary>
        /// Only forwards the services to the base class; no command or state is set up here.
        /// </summary>
        public QuizPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator ,IPopupService popupService, IUserSource userSource) : base(navigationService, eventAggregator ,popupService, userSource)
        {
        }
    }
}
