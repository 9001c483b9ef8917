/*
 * Lists the signed-in premium user's saved posts and lets the user open a post or un-save it. A
 * new navigation fetches the saved posts and refills the single ObservableCollection in place,
 * while a back navigation only refreshes User from the returned parameters. Un-saving successfully
 * removes the post from the list and raises a flag. OnNavigatedFrom turns that flag into an
 * "Action" = "ReloadPosts" parameter for the page being returned to.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Models.Dialogs;
using velvivan.Models.Events;
using velvivan.Models.Posts;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.ViewModels.ViewModelsUtils;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.Learning
{
  public class SavedPostsPageViewModel : ViewModelBase
  {
    #region constructor

    public SavedPostsPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IPopupService popupService, IUserSource userSource, IEventSources eventSources, IPostsSources postsSources) : base(navigationService, eventAggregator, popupService, userSource)
    {
      _eventSources = eventSources;
      _postsSources = postsSources;
      MakePremiumCommand = new DelegateCommand(async () => { await MakeProAction(); });
      PostSelectedCommand = new DelegateCommand<PostModel>(async x => { await PostSelectedAction(x); });
      SavePostCommand = new DelegateCommand<PostModel>(async x => { await SavePostAction(x); });
    }

    #endregion

    #region properties

    /// <summary>
    /// Becomes true after any successful un-save and is never reset here, so every later departure
    /// from this page asks for a reload.
    /// </summary>
    private bool ReloadSavedPosts
    {
      get => _reloadSavedPosts;
      set
      {
        if (_reloadSavedPosts == value) return;
        _reloadSavedPosts = value;
        OnPropertyChanged();
      }
    }

    public bool FreeTrialAvailable
    {
      get => _freeTrialAvailable;
      set
      {
        if (_freeTrialAvailable == value) return;
        _freeTrialAvailable = value;
        OnPropertyChanged();
      }
    }

    public ObservableCollection<PostModel> SavedPostsList
    {
      get => _savedPostsList;
      set
      {
        if (Equals(_savedPostsList, value)) return;
        _savedPostsList = value;
        OnPropertyChanged();
      }
    }

    public DelegateCommand MakePremiumCommand
    {
      get => _makePremiumCommand;
      set
      {
        if (Equals(_makePremiumCommand, value)) return;
        _makePremiumCommand = value;
        OnPropertyChanged();
      }
    }

    public DelegateCommand<PostModel> PostSelectedCommand
    {
      get => _postSelectedCommand;
      set
      {
        if (Equals(_postSelectedCommand, value)) return;
        _postSelectedCommand = value;
        OnPropertyChanged();
      }
    }

    public DelegateCommand<PostModel> SavePostCommand
    {
      get => _savePostCommand;
      set
      {
        if (Equals(_savePostCommand, value)) return;
        _savePostCommand = value;
        OnPropertyChanged();
      }
    }

    #endregion

    #region public overides

    public override void OnAppearing()
    {
      base.OnAppearing();
      AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
      var navigationMode = parameters.GetNavigationMode();
      switch (navigationMode)
      {
        // Returning from a post or another page does not refetch the list; it only picks up a
        // changed User.
        case NavigationMode.Back:
          ReloadPage(parameters);
          break;
        case NavigationMode.New:
          await RunSafe(LoadPage());
          break;
      }
    }

    public override void OnNavigatedFrom(INavigationParameters parameters)
    {
      if (!ReloadSavedPosts) return;
      parameters.Add("Action", "ReloadPosts");
    }

    #endregion

    #region private methods

    private async Task LoadPage()
    {
      // A missing User, no connection or a non-premium user leaves the list as it is, which on
      // first load is empty.
      if(User == null || !IsConnectionInternet()) return;
      if(!User.IsPremium) return;
      var list = await _postsSources.GetSaved(false);
      // A null result keeps the current items. Otherwise the collection is cleared and refilled
      // rather than replaced, so the bound instance stays the same and raises its change
      // notifications.
      if (list == null) return;
      SavedPostsList.Clear();
      foreach (var postModel in list)
      {
        SavedPostsList.Add(postModel);
      }
    }

    private void ReloadPage(INavigationParameters parameters)
    {
      if (!parameters.ContainsKey("User")) return;
      // The returned User replaces both this view model's User and the session's current user, so
      // later premium checks see the updated state.
      User = parameters.GetValue<UserModel>("User");
      LocalEnv.Instance.CurrentSession.User = User;
    }

    private async Task PostSelectedAction(PostModel postModel)
    {
      await DiscoverUtils.NavigateToDetailPost(postModel, NavigationService);
    }

    private async Task SavePostAction(PostModel postModel)
    {
      // The pattern rejects only a non-null User whose IsPremium is false; a null User passes. The
      // IsBusy check drops taps made while a save is still running.
      if(User is { IsPremium: false } || postModel.Guid == null || !IsConnectionInternet() || IsBusy) return;
      IsBusy = true;
      // IsSaved is flipped before the call, so DiscoverUtils.SavePost receives the requested new
      // state; a null message means it succeeded.
      postModel.IsSaved = !postModel.IsSaved;
      var message = await DiscoverUtils.SavePost(_eventSources, _postsSources, postModel);
      IsBusy = false;
      if (message == null)
      {
        ReloadSavedPosts = true;
        // The post leaves the saved list at once, and the reload flag lets the previous page
        // refresh its own copy.
        SavedPostsList.Remove(postModel);
        return;
      }

      await PopupService.Show(new InformationPopup(new PopupParameters
        { Title = Libraries.i18n.Translate.Text("Information"), Message = message }));
    }

    #endregion

    #region members

    private readonly IPostsSources _postsSources;
    private readonly IEventSources _eventSources;
    private bool _reloadSavedPosts;
    /// <summary>
    /// Read once when the view model is created; later changes to LocalEnv.Instance.IsFreeTrial are
    /// not picked up.
    /// </summary>
    private bool _freeTrialAvailable = LocalEnv.Instance.IsFreeTrial;
    private ObservableCollection<PostModel> _savedPostsList = new ();
    private DelegateCommand _makePremiumCommand;
    private DelegateCommand<PostModel> _postSelectedCommand;
    private DelegateCommand<PostModel> _savePostCommand;

    #endregion
  }
}
