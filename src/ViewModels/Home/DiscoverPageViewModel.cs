/*
 * Backs the discover screen: on appearing it sets a light status-bar style, loads post previews
 * and categories in parallel, then asks the main-page source to show any dialogs for
 * "DiscoverPage". Both lists are filled once and kept on later appearances. Only a back navigation
 * with Action "ReloadPosts" fetches posts again. Commands toggle a post's saved state (undone on
 * error), open saved posts, open a post's detail, or open the post list for a category. IsBusy,
 * User, PopupService and NavigationService come from the base view model and are shared by all
 * actions.
 */
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models;
using velvivan.Models.Categories;
using velvivan.Models.Events;
using velvivan.Models.Posts;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.ViewModels.Home.Main;
using velvivan.ViewModels.ViewModelsUtils;
using velvivan.Views.Dialogs;
using DiscoverUtils = velvivan.ViewModels.ViewModelsUtils.DiscoverUtils;

namespace velvivan.ViewModels.Home;

public class DiscoverPageViewModel : MainBaseViewModel
{
    #region - Variables -

    private readonly ICategorySource _categorySource;
    private readonly IEventSources _eventSources;
    private readonly IPostsSources _postsSources;
    private readonly IMainPageSource _mainPageSource;

    #endregion

    #region - Bindable Properties -

    private ObservableCollection<PostModel> _listPost = new();

    /// <summary>
    /// The setter raises a change only when a different collection instance is assigned; LoadPosts
    /// edits this collection in place, so the view sees item changes through the collection's own
    /// notifications.
    /// </summary>
    public ObservableCollection<PostModel> ListPost
    {
        get => _listPost;
        set
        {
            if (Equals(_listPost, value))
                return;

            _listPost = value;
            OnPropertyChanged(nameof(ListPost));
        }
    }

    private ObservableCollection<GenericModel> _categoryItemsList = new();

    public ObservableCollection<GenericModel> CategoryItemsList
    {
        get => _categoryItemsList;
        set
        {
            if (Equals(_categoryItemsList, value))
                return;

            _categoryItemsList = value;
            OnPropertyChanged(nameof(CategoryItemsList));
        }
    }

    private DelegateCommand<PostModel> _savePostCommand;

    public DelegateCommand<PostModel> SavePostCommand
    {
        get => _savePostCommand;
        set
        {
            if (Equals(_savePostCommand, value))
                return;

            _savePostCommand = value;
            OnPropertyChanged(nameof(SavePostCommand));
        }
    }

    private DelegateCommand _savedPostsPageCommand;

    public DelegateCommand SavedPostsPageCommand
    {
        get => _savedPostsPageCommand;
        set
        {
            if (Equals(_savedPostsPageCommand, value))
                return;

            _savedPostsPageCommand = value;
            OnPropertyChanged(nameof(SavedPostsPageCommand));
        }
    }

    private DelegateCommand<PostModel> _selectPostCommand;

    public DelegateCommand<PostModel> SelectPostCommand
    {
        get => _selectPostCommand;
        set
        {
            if (Equals(_selectPostCommand, value))
                return;

            _selectPostCommand = value;
            OnPropertyChanged(nameof(SelectPostCommand));
        }
    }

    private DelegateCommand<GenericModel> _selectCategoryItemCommand;

    public DelegateCommand<GenericModel> SelectCategoryItemCommand
    {
        get => _selectCategoryItemCommand;
        set
        {
            if (Equals(_selectCategoryItemCommand, value))
                return;

            _selectCategoryItemCommand = value;
            OnPropertyChanged(nameof(SelectCategoryItemCommand));
        }
    }
    #endregion

    #region - Constructor -

    public DiscoverPageViewModel
    (
        INavigationService navigationService,
        IEventAggregator eventAggregator,
        IPopupService popupService,
        IUserSource userSource,
        ICategorySource categorySource,
        IEventSources eventSources,
        IPostsSources postsSources,
        IMainPageSource mainPageSource
    )
        : base(navigationService, eventAggregator, popupService, userSource)
    {
        _categorySource = categorySource;
        _eventSources = eventSources;
        _postsSources = postsSources;
        _mainPageSource = mainPageSource;

        InitializeCommands();
    }

    #endregion

    #region - Overrides -

    /// <summary>
    /// The dialog step starts only after the load awaited through RunSafe has returned.
    /// </summary>
    public override async void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);

        await RunSafe(LoadPage());
        await DisplayInformationPopup();
    }

    /// <summary>
    /// A new navigation does nothing here because OnAppearing does the first load; a back
    /// navigation may ask for a post reload.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.Back:
                await ReloadPage(parameters);
                break;
            case NavigationMode.New:
                break;
        }
    }
    #endregion

    #region - Private methods -

    /// <summary>
    /// Posts and categories are fetched concurrently; each loader skips its fetch when its list
    /// already has items and reload is false.
    /// </summary>
    private async Task LoadPage(bool reload = false)
    {
        LoadStepsUserCard(User);
        await Task.WhenAll(LoadPosts(reload), LoadCategories(reload));
    }

    /// <summary>
    /// Example: returning with Action = "ReloadPosts" calls LoadPosts(true); any other Action
    /// value, or none, leaves the page unchanged.
    /// </summary>
    private async Task ReloadPage(INavigationParameters parameters)
    {
        if (!parameters.ContainsKey("Action"))
            return;

        var goToPage = parameters.GetValue<string>("Action");

        if (goToPage == "ReloadPosts")
            await LoadPosts(true);
    }
    
    /// <summary>
    /// A null result keeps the current items; otherwise the list is cleared and refilled in place.
    /// The reload flag is also passed on to GetPreview.
    /// </summary>
    private async Task LoadPosts(bool reload = false)
    {
        if (ListPost.Count > 0 && !reload)
            return;

        var posts = await _postsSources.GetPreview(reload);
        if (posts == null)
            return;

        ListPost.Clear();

        foreach (var post in posts)
            ListPost.Add(post);
    }

    /// <summary>
    /// Returns early when items exist and reload is false, or when the source returns null;
    /// otherwise each item is appended to the existing collection.
    /// </summary>
    private async Task LoadCategories(bool reload = false)
    {
        if (CategoryItemsList.Count > 0 && !reload)
            return;

        var categoryItems = await _categorySource.GetCategoriesItems();
        if (categoryItems == null)
            return;

        foreach (var categoryItem in categoryItems)
            CategoryItemsList.Add(categoryItem);
    }

    private async Task DisplayInformationPopup()
    {
        await _mainPageSource.GetMainDialogsAndDisplayByPage(PopupService, "DiscoverPage", User);
    }
    #endregion
    
    #region - Commands -

    /// <summary>
    /// A loaded non-premium user returns at once, while a premium user or a null User goes on.
    /// IsBusy blocks a second save while one runs, and a post without Guid or a missing connection
    /// does nothing. The saved flag flips before the call so the view changes at once. If SavePost
    /// returns an error string, the flag flips back and an information popup shows the error.
    /// </summary>
    private async Task SavePostAction(PostModel postModel)
    {
        if (User is { IsPremium: false })
            return;
        
        if (postModel.Guid == null || !IsConnectionInternet() || IsBusy)
            return;

        IsBusy = true;
        postModel.IsSaved = !postModel.IsSaved;

        var error = await DiscoverUtils.SavePost(_eventSources, _postsSources, postModel);
        IsBusy = false;

        if (error == null)
            return;

        postModel.IsSaved = !postModel.IsSaved;

        await PopupService.Show(new InformationPopup(new Models.Dialogs.PopupParameters
        {
            Title = Libraries.i18n.Translate.Text("Information"),
            Message = error
        }));
    }

    private async Task SavedPostsPageAction()
    {
        await NavigationService.NavigateAsync("SavedPostsPage");
    }

    private async Task SelectPostAction(PostModel post)
    {
        await DiscoverUtils.NavigateToDetailPost(post, NavigationService);
    }

    /// <summary>
    /// A null category still navigates to PostListPage, just without CategoryId and Title.
    /// </summary>
    private async Task SelectCategoryItemAction(GenericModel category)
    {
        var parameters = new NavigationParameters();

        if (category != null)
        {
            parameters.Add("CategoryId", category.Id);
            parameters.Add("Title", category.Text);
        }

        await NavigationService.NavigateAsync("PostListPage", parameters);
    }
    
    /// <summary>
    /// Each command wraps an async method in an async lambda, so Execute returns before the action
    /// finishes.
    /// </summary>
    private void InitializeCommands()
    {
        SavePostCommand = new DelegateCommand<PostModel>(async x => await SavePostAction(x));
        SavedPostsPageCommand = new DelegateCommand(async () => await SavedPostsPageAction());
        SelectPostCommand = new DelegateCommand<PostModel>(async post => await SelectPostAction(post));
        SelectCategoryItemCommand = new DelegateCommand<GenericModel>(async x => await SelectCategoryItemAction(x));
    }
    #endregion
}
