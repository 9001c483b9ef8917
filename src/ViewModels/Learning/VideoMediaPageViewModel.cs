/*
 * Plays one video or podcast resource whose address, title, image, category and start position
 * arrive as navigation parameters. The page closes itself when playback ends or fails. The page's
 * media element reports its events through the four commands: opening clears the busy flag set at
 * navigation, failing shows an error popup and navigates back, and ending navigates back.
 * sessionTime runs from the new navigation until the page is left. On leaving, the current
 * Position is handed back to the previous page, which can pass it in again to resume.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Libraries.Extensions;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Models.Dialogs;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.Learning
{
  public class VideoMediaPageViewModel : ViewModelBase
  {
    #region Constructor

    public VideoMediaPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, IPopupService popupService, IUserSource userSource) : base(navigationService, eventAggregator, popupService, userSource)
    {
      SeekCompletedCommand = new DelegateCommand(SeekCompletedAction);
      MediaOpenedCommand = new DelegateCommand(MediaOpenedAction);
      MediaFailedCommand = new DelegateCommand(async () => { await MediaFailedAction(); });
      MediaEndedCommand = new DelegateCommand(async () => { await MediaEndedAction(); });
    }

    #endregion

    #region Properties

    /// <summary>
    /// Null until a "Category" parameter is supplied; IsPodcast is derived from it in LoadPage.
    /// </summary>
    public PostTypeEnum? Type
    {
      get => _type;
      set
      {
        if (_type == value) return;
        _type = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Playback position, seeded from "SessionTime" when the page opens and returned under the same
    /// key when it is left.
    /// </summary>
    public TimeSpan Position
    {
      get => _position;
      set
      {
        if (_position == value) return;
        _position = value;
        OnPropertyChanged();
      }
    }

    public bool IsPodcast
    {
      get => _isPodcast;
      set
      {
        if (_isPodcast == value) return;
        _isPodcast = value;
        OnPropertyChanged();
      }
    }

    public string Image
    {
      get => _image;
      set
      {
        if (string.Equals(_image, value, StringComparison.Ordinal)) return;
        _image = value;
        OnPropertyChanged();
      }
    }

    public string Resource
    {
      get => _resource;
      set
      {
        if (string.Equals(_resource, value, StringComparison.Ordinal)) return;
        _resource = value;
        OnPropertyChanged();
      }
    }

    public string Title
    {
      get => _title;
      set
      {
        if (string.Equals(_title, value, StringComparison.Ordinal)) return;
        _title = value;
        OnPropertyChanged();
      }
    }

    public DelegateCommand SeekCompletedCommand
    {
      get => _seekCompletedCommand;
      set
      {
        if (Equals(_seekCompletedCommand, value)) return;
        _seekCompletedCommand = value;
        OnPropertyChanged();
      }
    }

    public DelegateCommand MediaOpenedCommand
    {
      get => _mediaOpenedCommand;
      set
      {
        if (Equals(_mediaOpenedCommand, value)) return;
        _mediaOpenedCommand = value;
        OnPropertyChanged();
      }
    }

    public DelegateCommand MediaFailedCommand
    {
      get => _mediaFailedCommand;
      set
      {
        if (Equals(_mediaFailedCommand, value)) return;
        _mediaFailedCommand = value;
        OnPropertyChanged();
      }
    }

    public DelegateCommand MediaEndedCommand
    {
      get => _mediaEndedCommand;
      set
      {
        if (Equals(_mediaEndedCommand, value)) return;
        _mediaEndedCommand = value;
        OnPropertyChanged();
      }
    }

    #endregion

    #region Public Methods

    public override void OnAppearing()
    {
      base.OnAppearing();
      // Switches the app style to dark while media is shown, unlike the light style set by the
      // saved posts page.
      AppStyleStatusHelper.Change(EventAggregator, AppStyle.Dark);
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
      var mode = parameters.GetNavigationMode();
      switch (mode)
      {
        // Only a fresh navigation starts sessionTime and loads; a back navigation leaves playback
        // state as it was. IsBusy stays true until MediaOpenedCommand, MediaFailedCommand or the
        // missing-resource branch clears it.
        case NavigationMode.New:
          sessionTime.Start();
          IsBusy = true;
          await LoadPage(parameters);
          break;
      }
    }
    
    public override void OnNavigatedFrom(INavigationParameters parameters)
    {
      // Stops sessionTime, which OnNavigatedTo started on a new navigation.
      sessionTime.Stop();
      var dict = new Dictionary<string, string>
      {
        ["SessionTime"] = sessionTime.Elapsed.ToString(),
        ["Name"] = Title ?? string.Empty,
        ["Animation"] = Resource ?? string.Empty
      };
      // The value stored under "SessionTime" is the playback Position, not the elapsed session
      // time. A page that reopens this one with that parameter resumes from that position.
      parameters.Add("SessionTime", Position);
      
      base.OnNavigatedFrom(parameters);
    }

    #endregion

    #region Private Methods

    private async Task LoadPage(INavigationParameters parameters)
    {
      try
      {
        // The "Animation" parameter carries the media address and is required; Title and Image are
        // read without a presence check.
        if (parameters.ContainsKey("Animation"))
        {
          Resource = NavigationUtil.GetValueNavigation<string>("Animation", parameters);
          Title = NavigationUtil.GetValueNavigation<string>("Title", parameters);
          if (parameters.ContainsKey("Category"))
          {
            Type = parameters.GetValue<PostTypeEnum>("Category");
            // IsPodcast is true only for PostTypeEnum.Podcast and keeps its previous value when no
            // category is given.
            IsPodcast = Type == PostTypeEnum.Podcast;
          }

          Image = NavigationUtil.GetValueNavigation<string>("Image", parameters);

          if (parameters.ContainsKey("SessionTime"))
          {
            Position = parameters.GetValue<TimeSpan>("SessionTime");
          }
        }
        else
        {
          // Nothing can be played without a resource, so the busy flag is cleared, an error is
          // shown and the page goes back.
          IsBusy = false;
          await PopupService.Show(new InformationPopup(new PopupParameters
          {
            Title = Translate.Text("Information"),
            Message = Translate.Text("ErrorInRequest")
          }));
          await NavigationService.GoBackAsync();
        }
      }
      catch (Exception e)
      {
        // Exceptions are logged by message only and are not rethrown to OnNavigatedTo.
        LocalEnv.Instance.Log.Info("Error in LoadPage: " + e.Message);
      }
    }

    private void SeekCompletedAction()
    {
      LocalEnv.Instance.Log.Info("SeekCompletedAction");
    }

    private void MediaOpenedAction()
    {
      LocalEnv.Instance.Log.Info("MediaOpenedAction");
      IsBusy = false;
    }
    
    private async Task MediaFailedAction()
    {
      // Logs the failing address, then handles the failure like a missing resource: clear busy,
      // show the error, go back.
      LocalEnv.Instance.Log.Error("MediaFailedAction with url: '" + Resource + "'");
      IsBusy = false;
      await PopupService.Show(new InformationPopup(new PopupParameters
      {
        Title = Translate.Text("Information"),
        Message = Translate.Text("ErrorInRequest")
      }));
      await NavigationService.GoBackAsync();
    }

    private async Task MediaEndedAction()
    {
      LocalEnv.Instance.Log.Info("MediaEndedAction");
      // Reaching the end closes the player, and OnNavigatedFrom still returns the final Position.
      await NavigationService.GoBackAsync();
    }

    #endregion

    #region Members

    private PostTypeEnum? _type;
    private TimeSpan _position;
    private bool _isPodcast;
    private string _image;
    private string _resource;
    private string _title;
    private DelegateCommand _seekCompletedCommand;
    private DelegateCommand _mediaOpenedCommand;
    private DelegateCommand _mediaFailedCommand;
    private DelegateCommand _mediaEndedCommand;

    #endregion
  }
}
