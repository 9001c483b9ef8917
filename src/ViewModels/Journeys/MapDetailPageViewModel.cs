/*
 * Builds the ordered list of level maps for one category, unlocks each by self-evaluation and
 * premium status, and tracks the furthest unlocked map. On a new navigation it reads the category
 * from "Category" or "ObjectId" and loads the maps. On back navigation it reloads when returned
 * parameters show that a child page sent a self-evaluation or quiz response, or handed back an
 * updated user. Every load passes through LoadUserMaps, then ReloadUserMaps, which adds a
 * self-evaluation entry (Id 0) for non-generic categories and a trailing "coming soon" entry (Id
 * -1) before recomputing CurrentMap and RemoveAccess. Selecting an entry routes Id 0 to the
 * self-evaluation flow and any other available map to its activities page.
 */
using DryIoc.ImTools;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.Extensions;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Models.Categories;
using velvivan.Models.User;
using velvivan.Models.UserMaps;
using velvivan.Utils;

namespace velvivan.ViewModels.Journeys;

public class MapDetailPageViewModel : ViewModelBase
{
    private readonly ICategorySource _categorySource;
    private readonly IUserMapsSource _userMapsSource;
    
    /// <summary>
    /// Set in CalculateCurrentMap: true only for a non-premium user whose first entry with
    /// PositionInMap 1 has Progress equal to 1.
    /// </summary>
    public bool RemoveAccess
    {
        get => _removeAccess;
        set
        {
            if(_removeAccess == value)
                return;
            _removeAccess = value;
            OnPropertyChanged(nameof(RemoveAccess));
        }
    }

    private bool _removeAccess;
    
    public CategoryModel? Category
    {
        get => _category;
        set
        {
            if (Equals(_category, value))
                return;
            _category = value;
            OnPropertyChanged(nameof(Category));
        }
    }

    public UserMapsModel? CurrentMap
    {
        get => _currentMap;
        set
        {
            if (Equals(_currentMap, value))
                return;
            _currentMap = value;
            OnPropertyChanged(nameof(CurrentMap));
        }
    }
    
    public RangeObservableCollection<UserMapsModel>? UserMaps
    {
        get => _userMaps;
        set
        {
            if (Equals(_userMaps, value))
                return;
            _userMaps = value;
            OnPropertyChanged(nameof(UserMaps));
        }
    }

    public DelegateCommand<UserMapsModel> MapSelectedCommand
    {
        get => _mapSelectedCommand;
        set
        {
            if (Equals(_mapSelectedCommand, value))
                return;
            _mapSelectedCommand = value;
            OnPropertyChanged(nameof(MapSelectedCommand));
        }
    }
    
    public DelegateCommand MakePremiumCommand 
    { 
        get => _makePremiumCommand;
        set 
        {
            if (Equals(_makePremiumCommand, value))
                return;
            _makePremiumCommand = value;
            OnPropertyChanged(nameof(MakePremiumCommand));
        }
    }
    
    private CategoryModel? _category;
    private UserMapsModel? _currentMap;
    private RangeObservableCollection<UserMapsModel>? _userMaps;
    private DelegateCommand<UserMapsModel>? _mapSelectedCommand;
    private DelegateCommand? _makePremiumCommand;

    public MapDetailPageViewModel
    (
        INavigationService navigationService,
        IEventAggregator eventAggregator,
        IPopupService popupService,
        IUserSource userSource,
        ICategorySource categorySource,
        IUserMapsSource userMapsSource
    ) : base(navigationService, eventAggregator, popupService, userSource)
    {
        _categorySource = categorySource;
        _userMapsSource = userMapsSource;
        MapSelectedCommand = new DelegateCommand<UserMapsModel>(async x => await MapSelected(x));
        MakePremiumCommand = new DelegateCommand(async () => await MakePremiumAction());
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Dark);
    }

    /// <summary>
    /// New navigations load through RunSafe, while back navigations call ReloadPage directly; any
    /// other mode does nothing.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.New:
                await RunSafe(LoadingPage(parameters));
                break;
            case NavigationMode.Back:
                await ReloadPage(parameters);
                break;
        }
    }

    /// <summary>
    /// IsAnswer is set by ReloadPage after a self-evaluation, so the page navigated to receives
    /// "Action" = "ReloadJourney".
    /// </summary>
    public override void OnNavigatedFrom(INavigationParameters parameters)
    {
        if(IsAnswer)
            parameters.Add("Action", "ReloadJourney");
        base.OnNavigatedFrom(parameters);
    }

    /// <summary>
    /// "Category" takes precedence over "ObjectId". With neither key present the page leaves
    /// without loading.
    /// </summary>
    private async Task LoadingPage(INavigationParameters parameters)
    {
        if (parameters.ContainsKey("Category"))
        {
            Category = parameters.GetValue<CategoryModel>("Category");
            // With "ReloadApp" true, the category is fetched again, and the passed-in one is kept
            // if the fetch returns null.
            if (parameters.ContainsKey("ReloadApp") && parameters.GetValue<bool>("ReloadApp"))
            {
                var category = await _categorySource.GetCategory(Category.Id);
                Category = category ?? Category;
            }
            await LoadUserMaps(Category.Id);
        }
        else if (parameters.ContainsKey("ObjectId"))
        {
            // "ObjectId" is used as the category id. If the source returns null, Category becomes
            // null and LoadUserMaps returns without loading anything.
            var categoryId = parameters.GetValue<int>("ObjectId");
            var category = await _categorySource.GetCategory(categoryId);
            Category = category;
            await LoadUserMaps(categoryId);
        }
        else
            await GoBack(false);
    }

    /// <summary>
    /// The checks run in sequence and each can reload, so parameters carrying both "ResponseSent"
    /// and "User" reload twice. The early return on a null Category also skips the user update
    /// below.
    /// </summary>
    private async Task ReloadPage(INavigationParameters parameters)
    {
        if (parameters.ContainsKey("SelfEvaluationSent"))
        {
            await SelfEvaluationResult(parameters);
            IsAnswer = true;
        }
        if (parameters.ContainsKey("ResponseSent") && parameters.GetValue<bool>("ResponseSent"))
        {
            if (Category is null)
                return;
            await LoadUserMaps(Category.Id, reload: true);
        }
        if (!parameters.ContainsKey("User"))
            return;
        User = parameters.GetValue<UserModel>("User");
        // Copies the returned user into the shared session as well as this page.
        LocalEnv.Instance.CurrentSession.User = User;
        if (Category is null)
            return;
        await LoadUserMaps(Category.Id, reload: true);
    }

    /// <summary>
    /// Worked example: three fetched maps get PositionInMap 1, 2, 3 and titles formatted from
    /// "MapOrderLevels" with that number. For a non-generic category without an answered
    /// self-evaluation, all three show Progress 0 and are unavailable. Once answered, a non-premium
    /// user keeps only map 1's server availability. Generic categories keep the server values.
    /// </summary>
    private async Task LoadUserMaps(int categoryId, bool reload = false)
    {
        // Both Category and User are required; otherwise UserMaps is left unchanged.
        if (Category is null || User is null)
            return;
        var userMaps = (await _userMapsSource.Get(categoryId, reload)).ToList();
        var i = 1;
        var isSelfEvaluationAnswered = Category.UserCategoryFeedback is not null;
        var isCategoryNotGeneric = !Category.Generic;
        foreach (var userMap in userMaps)
        {
            userMap.PositionInMap = i;
            userMap.TitleInMap = string.Format(Translate.Text("MapOrderLevels"), i);
            if (isCategoryNotGeneric)
            {
                userMap.Progress = isSelfEvaluationAnswered ? userMap.Progress : 0;
                userMap.IsAvailable = isSelfEvaluationAnswered && userMap.IsAvailable;
                if (!User.IsPremium && i != 1)
                    userMap.IsAvailable = false;
            }
            i++;
        }
        ReloadUserMaps(userMaps, reload, isSelfEvaluationAnswered);
    }
    
    private void ReloadUserMaps(IEnumerable<UserMapsModel> userMaps, bool reload, bool isSelfEvaluationAnswered)
    {
        // An existing collection is only refilled in place on a reload, so bound views keep the
        // same instance. First loads and non-reload calls create a new one.
        if(UserMaps == null || !reload)
            UserMaps = new RangeObservableCollection<UserMapsModel>(userMaps);
        else
            UserMaps?.ReplaceRange(userMaps);
        // Order matters here. The self-evaluation entry is inserted first so the coming-soon
        // position counts it, and CalculateCurrentMap runs last so it sees the final list.
        SetStepSelfEvaluation(UserMaps, isSelfEvaluationAnswered);
        SetNewLevelsComingSoon(UserMaps);
        CalculateCurrentMap();
    }

    private void CalculateCurrentMap()
    {
        if (UserMaps is not {Count: > 0} || User is null)
            return;
        var userMapsList = UserMaps.ToList();
        // FindLast picks the furthest unlocked entry. The coming-soon entry is never available, so
        // for a non-generic category with no unlocked level this falls back to the self-evaluation
        // entry.
        CurrentMap = userMapsList.FindLast(x => x.IsAvailable);
        RemoveAccess = !User.IsPremium && UserMaps.FindFirst(x => x.PositionInMap == 1).Progress.Equals(1);
    }

    /// <summary>
    /// Prepends an entry with Id 0 at position 0. It is always available, shows Progress 100 once
    /// answered, and is marked Initialized while still unanswered.
    /// </summary>
    private void SetStepSelfEvaluation(IList<UserMapsModel>? userMaps, bool isSelfEvaluationAnswered)
    {
        if (Category == null || Category.Generic)
            return;
        userMaps?.Insert(0, new UserMapsModel
        {
            Id = 0,
            PositionInMap = 0,
            TitleInMap = Translate.Text("InitialTest"),
            Name = Translate.Text("SelfEvaluationTitle"),
            IsAvailable = true,
            Progress = isSelfEvaluationAnswered ? 100 : 0,
            Initialized = !isSelfEvaluationAnswered
        });
    }

    private void SetNewLevelsComingSoon(IList<UserMapsModel>? userMaps)
    {
        if (Category is null)
            return;
        // Uses the count after any self-evaluation insert. For example, a non-generic category
        // with 3 maps has 4 entries, so the placeholder gets PositionInMap 4 and is appended last.
        var positionInMap = userMaps!.Count;
        userMaps?.Insert(positionInMap, new UserMapsModel
        {
            Id = -1,
            PositionInMap = positionInMap,
            TitleInMap = Translate.Text("ComingSoon"),
            Name = Translate.Text("NewLevels"),
            IsAvailable = false,
            Progress = 0,
            Initialized = false
        });
    }
    
    private async Task MapSelected(UserMapsModel userMaps)
    {
        if(Category is null)
            return;
        
        // Id 0 is the self-evaluation entry and opens whatever its availability. It goes to the
        // questionnaire when no feedback exists yet, or to the result page otherwise.
        if(userMaps.Id == 0)     
        {
            await NavigationService.NavigateAsync(Category.UserCategoryFeedback is null ? "MapSelfEvaluationPage" : "SelfEvaluationResultPage", 
                new NavigationParameters
                {
                    { "Category", Category }                   
                });
            return;
        }
        
        // Unavailable entries, including the Id -1 placeholder, ignore taps.
        if(!userMaps.IsAvailable)
            return;
        
        await NavigationService.NavigateAsync("MapActivitiesPage", new NavigationParameters
        {
            { "Category", Category },
            { "Map", userMaps }
        });
    }
    
    private async Task MakePremiumAction()
    {
        await NavigationService.NavigateAsync("SubscriptionPackPage");
    }

    private async Task SelfEvaluationResult(INavigationParameters parameters)
    {
        // Acts only when "SelfEvaluationSent" is true and a category came back. ReloadPage still
        // sets IsAnswer when this returns early.
        if (!parameters.GetValue<bool>("SelfEvaluationSent") || !parameters.ContainsKey("Category"))
            return;
        
        // The returned category replaces the current one before the result page opens and the maps
        // reload, so both see its feedback.
        Category = parameters.GetValue<CategoryModel>("Category");
        await NavigationService.NavigateAsync("SelfEvaluationResultPage", new NavigationParameters
        {
            { "Category", Category }
        });

        await LoadUserMaps(Category.Id, reload: true);
    }
}
