/*
 * Shows a filtered list of posts and lets the user open a post or toggle whether it is saved. A
 * new navigation reads the optional type, category and title parameters, then fetches matching
 * posts inside a main-thread callback and refills Posts in place. Back navigation leaves the list
 * as it was. Selecting a post navigates to its detail page through RunSafe. Saving flips the
 * post's flag at once and flips it back, with an information popup, if the save call returns a
 * message. IsBusy is shared by loading and saving, so a save tap is ignored while either is
 * running.
 */
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.Dialogs;
using velvivan.Models.Events;
using velvivan.Models.Posts;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.ViewModels.ViewModelsUtils;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.Learning;

public class PostListPageViewModel : ViewModelBase
{
    private readonly IEventSources _eventSources;
    private readonly IPostsSources _postsSources;

    public PostListPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
        IPopupService popupService, IUserSource userSource, IEventSources eventSources, IPostsSources postsSources) : base(navigationService, eventAggregator, popupService, userSource)
    {
        _eventSources = eventSources;
        _postsSources = postsSources;
        // The lambdas become async void delegates, so invoking a command returns before its
        // handler finishes.
        PostSelectedCommand = new DelegateCommand<PostModel>(async x => await PostSelectedCommandExecute(x));
        SavePostCommand = new DelegateCommand<PostModel>(async x => await SavePostAction(x));
    }

    #region -- Public properties --
    private int? _typeId;
    /// <summary>
    /// Stays null when the navigation parameter is absent and is then passed to GetPostFilter as
    /// null.
    /// </summary>
    private int? TypeId
    {
        get => _typeId;
        set
        {
            if (_typeId == value) return;
            _typeId = value;
            OnPropertyChanged();
        }
    }

    private int? _categoryId;
    private int? CategoryId
    {
        get => _categoryId;
        set
        {
            if (_categoryId == value) return;
            _categoryId = value;
            OnPropertyChanged();
        }
    }

    private string _title;
    public string Title
    {
        get => _title;
        set
        {
            if (_title == value) return;
            _title = value;
            OnPropertyChanged();
        }
    }
    
    private ObservableCollection<PostModel> _posts = new();
    public ObservableCollection<PostModel> Posts
    {
        get => _posts;
        set
        {
            if (_posts == value) return;
            _posts = value;
            OnPropertyChanged();
        }
    }
    
    private DelegateCommand<PostModel> _postSelectedCommand;
    public DelegateCommand<PostModel> PostSelectedCommand
    {
        get => _postSelectedCommand;
        set
        {
            if (_postSelectedCommand == value) return;
            _postSelectedCommand = value;
            OnPropertyChanged();
        }
    }
    
    private DelegateCommand<PostModel> _savePostCommand;
    public DelegateCommand<PostModel> SavePostCommand
    {
        get => _savePostCommand;
        set
        {
            if (_savePostCommand == value) return;
            _savePostCommand = value;
            OnPropertyChanged();
        }
    }
    #endregion
    
    #region -- Overrides --

    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }
    
    public override void OnNavigatedTo(INavigationParameters parameters)
    {
        // Only a new navigation loads data; returning with Back keeps the current items and their
        // saved flags without refetching.
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.Back:
                break;
            case NavigationMode.New:
                LoadPage(parameters);
                break;
        }
    }
    #endregion

    #region -- Methods --

    private void LoadPage(INavigationParameters parameters)
    {
        IsBusy = true;
        if (parameters.ContainsKey("TypeId"))
            TypeId = parameters.GetValue<int>("TypeId");
        // A category of 0 counts as absent: CategoryId=0 leaves CategoryId null, while
        // CategoryId=7 sets it to 7.
        if (parameters.ContainsKey("CategoryId") && parameters.GetValue<int>("CategoryId") != 0)
            CategoryId = parameters.GetValue<int>("CategoryId");
        if (parameters.ContainsKey("Title"))
            Title = parameters.GetValue<string>("Title");
        // LoadPage returns before the posts arrive, and IsBusy stays true until this callback
        // ends; the callback also keeps changes to the bound Posts collection on the main thread.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            var posts = await _postsSources.GetPostFilter(TypeId, CategoryId);
            // A null result only ends the busy state, so any items already in Posts remain.
            if (posts == null)
            {
                IsBusy = false;
                return;
            }
            // Clearing and re-adding keeps the same collection instance, so views bound to Posts
            // see item changes without a property change.
            Posts.Clear();
            foreach (var post in posts)
                Posts.Add(post);
            IsBusy = false;
            
        });
    }
    
    private async Task PostSelectedCommandExecute(PostModel postSelected)
    {
        if (postSelected == null) return;
        await RunSafe(DiscoverUtils.NavigateToDetailPost(postSelected, NavigationService));
    }
    
    private async Task SavePostAction(PostModel postModel)
    {
        // A null User passes the premium check, because the pattern matches only a non-null user
        // whose IsPremium is false.
        if (User is { IsPremium: false } || postModel.Guid == null || IsConnectionInternet() == false || IsBusy) return;
        IsBusy = true;
        // Flipped before the call so the view shows the new state immediately.
        postModel.IsSaved = !postModel.IsSaved;
        string result = await DiscoverUtils.SavePost(_eventSources, _postsSources, postModel);
        IsBusy = false;
        // A null result is taken as success; any string undoes the flip. For example, an unsaved
        // post becomes saved on tap, returns to unsaved, and then the string is shown as the popup
        // message.
        if (result == null) return;
        postModel.IsSaved = !postModel.IsSaved;
        await PopupService.Show(new InformationPopup(new PopupParameters
        {
            Title = Translate.Text("Information"),
            Message = result
        }));
    }
    
    #endregion
}
