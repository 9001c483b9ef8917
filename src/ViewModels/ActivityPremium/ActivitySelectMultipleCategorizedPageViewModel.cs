/*
 * Runs a paged multiple-choice quiz over UserActivity.OptionsCategoriesMapping, showing one
 * category per page; the user toggles options on each page and finally sends every selected option
 * id. A new navigation loads the activity and shows the first category. The back and next commands
 * move Position, PositionChangedAction maps Position to the category shown and flags the last
 * page, and progress is recomputed after each move. Going forward on the last page collects the
 * selections, grouped by category, into OptionsSelected and opens the preview page. Returning here
 * with a "Send" parameter posts that stored list and closes the page on success.
 */
using System.Linq;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using velvivan.Models.Activities;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using velvivan.Views.ActivityPremium;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.ActivityPremium;

public class ActivitySelectMultipleCategorizedPageViewModel : ActivityPremiumViewModelBase
{
    #region -- Attributes --
    /// <summary>
    /// The category on the current page; PositionChangedAction sets it from the mapping, so it
    /// follows Position only after that action runs.
    /// </summary>
    private OptionsCategories mCurrentPageOption;
    /// <summary>
    /// Snapshot taken when the preview opens; this is what gets sent on return, so toggles made
    /// after the snapshot are not sent unless the preview is opened again.
    /// </summary>
    private List<OptionsCategories> mOptionsSelected = new();
    /// <summary>
    /// True once Position reaches the last page; while it is true, the next command opens the
    /// preview instead of moving.
    /// </summary>
    private bool mIsFinishQuiz;
    private bool mIsSelectedOption;
    private float mProgressQuiz;
    private int mPosition;
    private int mTotalPages;
    private DelegateCommand mBackPageCommand;
    private DelegateCommand mNextPageCommand;
    private DelegateCommand mPositionChangedCommand;
    private DelegateCommand<OptionsModel> mSelectedOptionCommand;
    #endregion
    
    #region -- Properties --
    public OptionsCategories CurrentPageOption
    {
        get => mCurrentPageOption;
        set
        {
            if (Equals(mCurrentPageOption, value))
            {
                return;
            }
            mCurrentPageOption = value;
            OnPropertyChanged();
        }
    }
    
    private List<OptionsCategories> OptionsSelected
    {
        get => mOptionsSelected;
        set
        {
            if (Equals(mOptionsSelected, value))
            {
                return;
            }
            mOptionsSelected = value;
            OnPropertyChanged();
        }
    }

    public bool IsFinishQuiz
    {
        get => mIsFinishQuiz;
        set
        {
            if (mIsFinishQuiz == value)
            {
                return;
            }
            mIsFinishQuiz = value;
            OnPropertyChanged();
        }
    }

    public bool IsSelectedOption
    {
        get => mIsSelectedOption;
        set
        {
            if (mIsSelectedOption == value)
            {
                return;
            }
            mIsSelectedOption = value;
            OnPropertyChanged();
        }
    }

    public float ProgressQuiz
    {
        get => mProgressQuiz;
        set
        {
            if (mProgressQuiz == value)
            {
                return;
            }
            mProgressQuiz = value;
            OnPropertyChanged();
        }
    }

    public int Position
    {
        get => mPosition;
        set
        {
            if (mPosition == value)
            {
                return;
            }
            mPosition = value;
            OnPropertyChanged();
        }
    }

    public int TotalPages
    {
        get => mTotalPages;
        set
        {
            if (mTotalPages == value)
            {
                return;
            }
            mTotalPages = value;
            OnPropertyChanged();
        }
    }

    
    public DelegateCommand BackPageCommand
    {
        get => mBackPageCommand;
        set
        {
            if (Equals(mBackPageCommand, value))
            {
                return;
            }
            mBackPageCommand = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand NextPageCommand
    {
        get => mNextPageCommand;
        set
        {
            if (Equals(mNextPageCommand, value))
            {
                return;
            }
            mNextPageCommand = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand PositionChangedCommand
    {
        get => mPositionChangedCommand;
        set
        {
            if (Equals(mPositionChangedCommand, value))
            {
                return;
            }
            mPositionChangedCommand = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand<OptionsModel> SelectedOptionCommand
    {
        get => mSelectedOptionCommand;
        set
        {
            if (Equals(mSelectedOptionCommand, value))
            {
                return;
            }
            mSelectedOptionCommand = value;
            OnPropertyChanged();
        }
    }
    #endregion

    public ActivitySelectMultipleCategorizedPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IPopupService popupService, IUserSource userSource, IFirebaseAnalyticsService firebaseAnalyticsService, IUserActivitySource userActivitySource) : base(navigationService, eventAggregator, popupService, userSource, firebaseAnalyticsService, userActivitySource)
    {
        BackPageCommand = new DelegateCommand(async () => await MovePageAction(false));
        NextPageCommand = new DelegateCommand(async () => await MovePageAction(true));
        PositionChangedCommand = new DelegateCommand(PositionChangedAction);
        SelectedOptionCommand = new DelegateCommand<OptionsModel>(SelectedOptionAction);
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.Back:
                // Only a back navigation that carries the "Send" key posts the answer; any other
                // return leaves the state unchanged.
                if (parameters.ContainsKey("Send"))
                {
                    await RunSafe(SendActivity(OptionsSelected));
                }
                break;
            case NavigationMode.New:
                await RunSafe(LoadPage(parameters));
                break;
        }
    }

    private async Task LoadPage(INavigationParameters parameters)
    {
        await InitializeUserActivity(parameters);
        // With no categories there is nothing to page through, so the page navigates away instead
        // of showing an empty quiz.
        if (UserActivity?.OptionsCategoriesMapping == null || !UserActivity.OptionsCategoriesMapping.Any())
        {
            await GoBack(false, true);
            return;
        }
        // TotalPages bounds every Position change; with three categories the valid positions are 0
        // to 2.
        TotalPages = UserActivity.OptionsCategoriesMapping.Count;
        CurrentPageOption = UserActivity.OptionsCategoriesMapping[0];
        CheckSelectedOptionAndUpdateProgress();
    }

    private async Task MovePageAction(bool forward)
    {
        if (forward)
        {
            // On the last page, forward opens the preview and returns before progress is
            // recomputed.
            if (IsFinishQuiz)
            {
                await ShowBeforeSendActivity();
                return;
            }
            // At the last index, forward stops without recomputing progress.
            if (Position == TotalPages - 1)
            {
                return;
            }
            if (Position != TotalPages - 1)
            {
                Position++;
            }
        }
        else if (Position != 0)
        {
            // Backward stops at index 0; at 0 nothing moves, but progress is still recomputed
            // below.
            Position--;
        }
        // Runs after Position changes but reads CurrentPageOption, which only
        // PositionChangedAction updates, so the selected flag comes from whichever category is
        // current at this moment.
        CheckSelectedOptionAndUpdateProgress();
    }

    private void CheckSelectedOptionAndUpdateProgress()
    {
        // A page without options leaves both the selected flag and progress at their previous
        // values.
        if (CurrentPageOption?.Options == null)
        {
            return;
        }
        IsSelectedOption = CurrentPageOption.Options.Any(x => x.Selected);
        // The cast comes before the division so the ratio is not truncated by integer division;
        // with Position 2 and TotalPages 5 the progress is 3 / 5 = 0.6, and the last page gives 1.
        ProgressQuiz = (float)(Position + 1) / TotalPages;
    }

    private void PositionChangedAction()
    {
        if (UserActivity?.OptionsCategoriesMapping == null)
        {
            return;
        }
        // Indexes the list directly, so Position must be within 0 to TotalPages - 1 or the list
        // indexer throws.
        CurrentPageOption = UserActivity.OptionsCategoriesMapping[Position];
        // The last-page flag is derived here, not in MovePageAction; with 4 pages it becomes true
        // at Position 3.
        IsFinishQuiz = Position == TotalPages - 1;
    }

    private void SelectedOptionAction(OptionsModel optionSelected)
    {
        // Null input ends silently; matching is by Id, so the toggle changes the option object
        // held in the mapping, which GetOptionSelected later reads.
        if (optionSelected?.Id == null || CurrentPageOption?.Options == null)
        {
            return;
        }
        var option = CurrentPageOption.Options.Find(x => x.Id == optionSelected.Id);
        if (option == null)
        {
            return;
        }
        option.Selected = !option.Selected;
        // Set to true after any toggle, including a deselection; only
        // CheckSelectedOptionAndUpdateProgress recounts it from the page's options.
        IsSelectedOption = true;
    }
    
    private async Task ShowBeforeSendActivity()
    {
        // The snapshot is kept in OptionsSelected so that SendActivity can use it when navigation
        // returns to this page.
        OptionsSelected = GetOptionSelected();
        // "IsGrouped" is passed as true so the preview receives categorized lists; the single-list
        // view model opens the same page without it.
        await NavigationService.NavigateAsync(nameof(ActivityMultipleCategorizedPreviewPage), new NavigationParameters { {"OptionsList", OptionsSelected}, {"IsGrouped", true} });
    }

    private async Task SendActivity(IEnumerable<OptionsCategories> filterList)
    {
        // When busy or offline it returns without sending and without changing any state.
        if (IsBusy)
        {
            return;
        }
        if (!IsConnectionInternet())
        {
            return;
        }
        List<int> listSelected = new List<int>();
        foreach (var option in filterList)
        {
            if (option.Options == null)
            {
                continue;
            }
            foreach (var item in option.Options)
            {
                // Null ids become 0 and are skipped along with real 0 ids; a category holding ids
                // 4, null and 7 adds only 4 and 7.
                var value = item.Id ?? 0;
                if (value != 0)
                {
                    listSelected.Add(value);
                }
            }
        }
        // Payload shape is answer → selected_options → a flat list of ids, so the category
        // grouping is dropped.
        var data = new Dictionary<string, object>{
            { "answer", new Dictionary<string, object> {
                    { "selected_options", listSelected }
                } }
        };
        
        // Only a successful send marks the activity answered and closes the page; on failure
        // nothing changes here.
        if (await SendActivityToBack(data))
        {
            IsAnswer = true;
            await CloseAction();
        }
    }
    
    private List<OptionsCategories> GetOptionSelected()
    {
        var result = new List<OptionsCategories>();
        if (UserActivity?.OptionsCategoriesMapping == null)
        {
            return result;
        }
        foreach (var item in UserActivity.OptionsCategoriesMapping)
        {
            // Categories with no selected option are left out, and each one kept is a new
            // OptionsCategories holding only its selected options, so the mapping itself keeps all
            // its options.
            var filterList = item.Options?.FindAll(x => x.Selected);
            if (filterList == null || filterList.Count <= 0)
            {
                continue;
            }
            var option = new OptionsCategories
            {
                Id = item.Id,
                Name = item.Name,
                Options = filterList
            };
            result.Add(option);
        }
        return result;
    }
}
