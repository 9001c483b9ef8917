/*
 * Runs a two-page coupon activity: page 0 lists the activity's options, and page 1 shows a coupon
 * for the chosen option. LoadPage secretly pairs each option with a random resource in
 * _optionsSelected. Choosing an option fills page 1 with that resource's images and the partner's
 * name. MovePageAction only changes Position; PositionChangedAction then moves CurrentQuestion and
 * sets IsFinish. Next on the last page sends the option and resource ids, and OnNavigatedFrom
 * passes a confirmation message back once the answer has been accepted.
 */
using System.Runtime.CompilerServices;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using Prism.Common;
using velvivan.Libraries.Extensions;
using velvivan.Libraries.i18n;
using velvivan.Models;
using velvivan.Models.Activities;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.ViewModels.LoginRegister.Sources;

namespace velvivan.ViewModels.ActivityPremium
{
    public class ActivitySelectRandomCouponPageViewModel : ActivityPremiumViewModelBase
    {
        /// <summary>
        /// Holds exactly two pages after LoadPage: index 0 is the options page and index 1 the
        /// detail page. SelectedOptionAction and SetCouponDetailPage write to index 1 directly, so
        /// both pages must exist before any option is selected.
        /// </summary>
        private RangeObservableCollection<QuestionPagesModel> _couponActivity = [];
        private GenericModel _optionSelected;
        private OptionsResource _optionResourceSelected;
        private QuestionPagesModel _currentQuestion;
        /// <summary>
        /// Maps each option id to the resource id drawn for it in LoadPage. Dictionary.Add throws
        /// on a repeated key, so two options with the same id, or two with a null id (both become
        /// 0), would make LoadPage fail.
        /// </summary>
        private readonly Dictionary<int, int> _optionsSelected = [];
        
        private bool _isFinish;
        private bool _isSelectedOption;
        private float _progress;
        private int _position;
        private int _totalPages;
        private DelegateCommand _backPageCommand;
        private DelegateCommand _nextPageCommand;
        private DelegateCommand _positionChangedCommand;
        private DelegateCommand<GenericModel> _selectedOptionCommand;


        #region response binding

        /// <summary>
        /// The option currently marked as selected on page 0; SendCoupon returns without sending
        /// while it is null.
        /// </summary>
        private GenericModel OptionSelected
        {
            get => _optionSelected;
            set
            {
                if (Equals(_optionSelected, value)) return;
                _optionSelected = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Resource paired with OptionSelected through _optionsSelected; its Id is sent as
        /// selected_option_resource and its images fill the detail page.
        /// </summary>
        private OptionsResource OptionResourceSelected
        {
            get => _optionResourceSelected;
            set
            {
                if (Equals(_optionResourceSelected, value)) return;
                _optionResourceSelected = value;
                OnPropertyChanged();
            }
        }

        private QuestionPagesModel CurrentQuestion
        {
            get => _currentQuestion;
            set
            {
                if (Equals(_currentQuestion, value)) return;
                _currentQuestion = value;
                OnPropertyChanged();
            }
        }

        public RangeObservableCollection<QuestionPagesModel> CouponActivity
        {
            get => _couponActivity;
            set
            {
                if (Equals(_couponActivity, value)) return;
                _couponActivity = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only while Position is on the last page, as set by PositionChangedAction; while
        /// true, Next sends the coupon instead of moving.
        /// </summary>
        public bool IsFinish
        {
            get => _isFinish;
            set
            {
                if (_isFinish == value) return;
                _isFinish = value;
                OnPropertyChanged();
            }
        }

        public bool IsSelectedOption
        {
            get => _isSelectedOption;
            set
            {
                if (_isSelectedOption == value) return;
                _isSelectedOption = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Fraction of pages reached, (Position + 1) / TotalPages: with two pages, page 0 gives 0.5
        /// and page 1 gives 1.0.
        /// </summary>
        public float Progress
        {
            get => _progress;
            set
            {
                if (_progress == value) return;
                _progress = value;
                OnPropertyChanged();
            }
        }

        public int Position
        {
            get => _position;
            set
            {
                if (_position == value) return;
                _position = value;
                OnPropertyChanged();
            }
        }

        public int TotalPages
        {
            get => _totalPages;
            set
            {
                if (_totalPages == value) return;
                _totalPages = value;
                OnPropertyChanged();
            }
        }
        
        public DelegateCommand BackPageCommand
        {
            get => _backPageCommand;
            set
            {
                if (Equals(_backPageCommand, value)) return;
                _backPageCommand = value;
                OnPropertyChanged();
            }
        }
        
        public DelegateCommand NextPageCommand
        {
            get => _nextPageCommand;
            set
            {
                if (Equals(_nextPageCommand, value)) return;
                _nextPageCommand = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand PositionChangedCommand
        {
            get => _positionChangedCommand;
            set
            {
                if (Equals(_positionChangedCommand, value)) return;
                _positionChangedCommand = value;
                OnPropertyChanged();
            }
        }
        
        public DelegateCommand<GenericModel> SelectedOptionCommand
        {
            get => _selectedOptionCommand;
            set
            {
                if (Equals(_selectedOptionCommand, value)) return;
                _selectedOptionCommand = value;
                OnPropertyChanged();
            }
        }

        #endregion
        
        public ActivitySelectRandomCouponPageViewModel(INavigationService navigationService, 
            IEventAggregator eventAggregator,
            IPopupService popupService, 
            IUserSource userSource,
            IFirebaseAnalyticsService firebaseAnalyticsService,
            IUserActivitySource userActivitySource) 
            : base(navigationService,
                eventAggregator, 
                popupService, 
                userSource,
                firebaseAnalyticsService,
                userActivitySource)
        {
            BackPageCommand = new DelegateCommand(async () => await MovePageAction(false));
            NextPageCommand = new DelegateCommand(async () => await MovePageAction(true));
            PositionChangedCommand = new DelegateCommand(PositionChangedAction);
            SelectedOptionCommand = new DelegateCommand<GenericModel>(SelectedOptionAction);
        }
        
        /// <summary>
        /// Result parameters are added only after a successful send, so the previous page receives
        /// the message and image only in that case. string.Format puts the topic name and the
        /// partner's first name into the translated text; a null argument becomes an empty string.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (!IsAnswer) return;
            var dataMessage = string.Format(Translate.Text("GoodForYouHaveSent"), UserActivity?.Activity?.Topic?.Name, User?.CoupleInfo?.FirstName);
            parameters.Add("ResponseSent", IsAnswer);
            parameters.Add("DisplayMessageInApp", dataMessage);
            parameters.Add("DisplayImageInApp", "new_roulette.png");
        }

        /// <summary>
        /// Only a new navigation loads the page. Returning with Back keeps the existing pages and
        /// selection, and it avoids adding the pages and the option-to-resource pairs a second
        /// time.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            switch (parameters.GetNavigationMode())
            {
                case NavigationMode.Back:
                    break;
                case NavigationMode.New:
                    await RunSafe(LoadPage(parameters));
                    break;
            }
        }

        private async Task LoadPage(INavigationParameters parameters)
        {
            await InitializeUserActivity(parameters);
            // Options with no Id get 0 through GetValueOrDefault.
            var options = UserActivity?.Activity?.Options?
                .Select(option => new GenericModel(){Id = option.Id.GetValueOrDefault(), Value = option.OptionText }).ToList();
            var optionResource = UserActivity?.Activity?.OptionsResource;
            // Without at least one option and one resource nothing can be paired, so the page
            // leaves at once.
            if (options == null || options.Count == 0 || optionResource == null || optionResource.Count == 0)
            {
                await GoBack(false, true);
                return;
            }
            
            // Working copy: removing drawn entries from it leaves the activity's own resource list
            // unchanged.
            var resources = optionResource.ToList();
            var random = new Random();
            // Draws without replacement, so no two options share a resource. With 3 options and 5
            // resources, three distinct resources are drawn. With fewer resources than options,
            // the pool is refilled once it empties, so some resources are reused.
            foreach (var option in options)
            {
                if (resources.Count == 0) resources = optionResource.ToList();
                var randomIndex = random.Next(resources.Count);
                var optionSelected = resources[randomIndex];
                _optionsSelected.Add(option.Id, optionSelected.Id.GetValueOrDefault());
                resources.Remove(optionSelected);
            }
            
            // The options page must keep Id 0, because SelectedOptionAction fills the detail page
            // only when the current page's Id is 0.
            CouponActivity.Add(new QuestionPagesModel
            {
                Id = 0,
                PageType = PagesTypeEnum.Options,
                Question = UserActivity?.Activity?.Question ?? string.Empty,
                HelpText = Translate.Text("SelectAnOption"),
                Options = new RangeObservableCollection<GenericModel>(options)
            });
            // Starts empty; SetCouponDetailPage fills its question and images and
            // SelectedOptionAction sets its CustomQuestion.
            CouponActivity.Add(new QuestionPagesModel
            {
                Id = 1,
                PageType = PagesTypeEnum.Detail
            });
            TotalPages = CouponActivity.Count;
            // Setting CurrentQuestion here also enables PositionChangedAction, which ignores calls
            // while CurrentQuestion is null.
            CurrentQuestion = CouponActivity[0];
            CheckSelectedOptionAndUpdateProgress();
        }
        
        private async Task MovePageAction(bool forward)
        {
            if (forward)
            {
                // On the last page, Next sends the coupon and does not change Position.
                if (IsFinish)
                {
                    await RunSafe(SendCoupon());
                    return;
                }
                
                // Keeps Position inside 0..TotalPages-1; with two pages, Next from 1 does nothing
                // here.
                if (Position == TotalPages - 1) return;
                if (Position != TotalPages - 1) Position++;
            }
            else
            {
                // Back stops at the first page.
                if (Position != 0) Position--;
            }
            
            // CurrentQuestion is not updated here; it follows Position only when
            // PositionChangedAction runs.
            CheckSelectedOptionAndUpdateProgress();
        }

        private async Task SendCoupon()
        {
            // Without a signed-in user or a chosen option nothing is sent.
            if (User == null || OptionSelected == null) return;
            var dataToSend = new Dictionary<string, object>
            {
                {
                    "answer", new Dictionary<string, object>
                    {
                        {"selected_option", OptionSelected?.Id},
                        {"selected_option_resource", OptionResourceSelected?.Id},
                    }
                }
            };

            // Marks the activity answered and closes only when the send succeeds; on failure the
            // page stays open and Next can retry.
            if (await SendActivityToBack(dataToSend))
            {
                IsAnswer = true;
                await CloseAction();
            }
        }
        
        private void PositionChangedAction()
        {
            // Ignores position changes that arrive before LoadPage has built the pages.
            if (CurrentQuestion == null) return;
            CurrentQuestion = CouponActivity[Position];
            // With two pages, IsFinish becomes true at Position 1 and false again after moving
            // back to 0.
            IsFinish = Position == TotalPages - 1;
            CheckSelectedOptionAndUpdateProgress();
        }

        /// <summary>
        /// Marks exactly the option whose Id matches as selected and clears every other one. The
        /// matched option's text is copied to the detail page's CustomQuestion.
        /// </summary>
        private void SelectedOptionAction(GenericModel optionSelected)
        {
            if (optionSelected?.Id == null) return;
            if (CurrentQuestion?.Options == null) return;
            foreach (var option in CurrentQuestion.Options)
            {
                option.Selected = option.Id == optionSelected.Id;
                if (!option.Selected) continue;
                OptionSelected = option;
                CouponActivity[1].CustomQuestion = OptionSelected.Value;
            }
            
            // Set to true even if no option in the list matched the given Id.
            IsSelectedOption = true;
            if (optionSelected.Value == null) return;
            // Only a choice made on the options page (Id 0) fills the detail page.
            if (CurrentQuestion.Id != 0) return;
            SetCouponDetailPage(optionSelected);
        }

        private void SetCouponDetailPage(GenericModel optionSelected)
        {
            if (optionSelected.Value == null) return;
            // The indexer throws KeyNotFoundException for an id that LoadPage did not pair. If
            // Find matches no resource, OptionResourceSelected becomes null and both images fall
            // back to empty strings.
            OptionResourceSelected = UserActivity?.Activity?.OptionsResource
                ?.Find(x => x.Id == _optionsSelected[optionSelected.Id]);

            CouponActivity[1].Question = string.Format(Translate.Text("SendItToYourPartner"),
                User?.CoupleInfo?.FirstName);
            
            CouponActivity[1].Images = new Dictionary<string, string>
            {
                {"background_image", OptionResourceSelected?.BackgroundImage ?? string.Empty},
                {"coupon_image", OptionResourceSelected?.CouponImage ?? string.Empty},
            };
        }

        private void CheckSelectedOptionAndUpdateProgress()
        {
            // Recomputed only on pages that have options; on the detail page IsSelectedOption
            // keeps its last value.
            if (CurrentQuestion?.Options != null) IsSelectedOption = CurrentQuestion.Options.Any(x => x.Selected);
            Progress = (float)(Position + 1) / TotalPages;
        }
    }
}
