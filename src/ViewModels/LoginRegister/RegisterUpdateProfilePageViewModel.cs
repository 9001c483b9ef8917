/*
 * Drives a multi-step registration questionnaire that collects a display name, avatar, birth year,
 * gender and relationship status one page at a time. Navigating to the page as New builds the page
 * list, seeds the name from the stored user and marks the contact in HubSpot as an incomplete
 * registration. Commands move Position back and forth, and PositionChangedAction resyncs
 * CurrentQuestion, the progress bar and the answered flag from it. Options and text commands write
 * the answers into Gender, CoupleState, Name and DateBirth. Pressing next on the last page sends
 * everything to the user source, refreshes the user, updates HubSpot and navigates onward.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.HubSpot;
using velvivan.Libraries.Services.Timeago;
using velvivan.Libraries.Session;
using velvivan.Models;
using velvivan.Models.Notification;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.ViewModels.Home.Main;
using velvivan.ViewModels.LoginRegister.Sources;

namespace velvivan.ViewModels.LoginRegister;

public class RegisterUpdateProfilePageViewModel : ViewModelBase
{
    #region Services

    private readonly ICoupleSource _coupleSource;
    private readonly IHubSpotService _hubSpotService;
    private readonly IMainPageSource _mainPageSource;
    private readonly INotificationSource _notificationSource;
    private readonly IUserSource _userSource;

    #endregion
    #region PrivateProperties

    /// <summary>
    /// Progress bar colors from the main page source, indexed by page position in
    /// SetProgressBarStatus.
    /// </summary>
    private List<string> _colors;
    private QuestionPagesModel _currentQuestion;
    private bool _isAnswerQuestion;
    private bool _isFinish;
    private float _porcientProgress;
    /// <summary>
    /// Zero-based index into ConfigurationPages; MovePageAction keeps it between 0 and TotalPages -
    /// 1.
    /// </summary>
    private int _position;
    private int _totalPages;
    /// <summary>
    /// Chosen relationship option id, where -1 is the appended "no couple" option; null until one
    /// is picked.
    /// </summary>
    private int? _coupleState;
    /// <summary>
    /// Birth year as an integer; its text form is what EvaluateText and EvaluateDate check.
    /// </summary>
    private int? _dateBirth;
    /// <summary>
    /// Id of the chosen gender option; null until one is picked.
    /// </summary>
    private int? _gender;

    private string _name;
    private string _progressColor;

    #endregion
    #region Properties

    private List<string> Colors
    {
        get => _colors;
        set
        {
            if (Equals(_colors, value)) return;
            _colors = value;
            OnPropertyChanged(nameof(Colors));
        }
    }
    public ObservableCollection<QuestionPagesModel> ConfigurationPages
    {
        get => _configurationPages;
        set
        {
            if (Equals(_configurationPages, value)) return;
            _configurationPages = value;
            OnPropertyChanged(nameof(ConfigurationPages));
        }
    }
    public QuestionPagesModel CurrentQuestion
    {
        get => _currentQuestion;
        set
        {
            if (Equals(_currentQuestion, value)) return;
            _currentQuestion = value;
            OnPropertyChanged(nameof(CurrentQuestion));
        }
    }
    public bool IsAnswerQuestion
    {
        get => _isAnswerQuestion;
        set
        {
            if (_isAnswerQuestion == value) return;
            _isAnswerQuestion = value;
            OnPropertyChanged(nameof(IsAnswerQuestion));
        }
    }
    public bool IsFinish
    {
        get => _isFinish;
        set
        {
            if (_isFinish == value) return;
            _isFinish = value;
            OnPropertyChanged(nameof(IsFinish));
        }
    }
    public float Progress
    {
        get => _porcientProgress;
        set
        {
            if (_porcientProgress == value) return;
            _porcientProgress = value;
            OnPropertyChanged(nameof(Progress));
        }
    }
    public int Position
    {
        get => _position;
        set
        {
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
    public int? CoupleState
    {
        get => _coupleState;
        set
        {
            if (_coupleState == value) return;
            _coupleState = value;
            OnPropertyChanged(nameof(CoupleState));
        }
    }
    public int? DateBirth
    {
        get => _dateBirth;
        set
        {
            if (_dateBirth == value) return;
            _dateBirth = value;
            OnPropertyChanged(nameof(DateBirth));
        }
    }
    public int? Gender
    {
        get => _gender;
        set
        {
            if (_gender == value) return;
            _gender = value;
            OnPropertyChanged(nameof(Gender));
        }
    }
    public string Name
    {
        get => _name;
        set
        {
            if (string.Equals(_name, value, StringComparison.Ordinal)) return;
            _name = value;
            OnPropertyChanged(nameof(Name));
        }
    }
    public string ProgressColor
    {
        get => _progressColor;
        set
        {
            if (string.Equals(_progressColor, value, StringComparison.Ordinal)) return;
            _progressColor = value;
            OnPropertyChanged(nameof(ProgressColor));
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
    public DelegateCommand ChangeUserAvatarCommand
    {
        get => _changeUserAvatarCommand;
        set
        {
            if (Equals(_changeUserAvatarCommand, value)) return;
            _changeUserAvatarCommand = value;
            OnPropertyChanged(nameof(ChangeUserAvatarCommand));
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
    public DelegateCommand PositionChangedCommand
    {
        get => _positionChangedCommand;
        set
        {
            if (Equals(_positionChangedCommand, value)) return;
            _positionChangedCommand = value;
            OnPropertyChanged(nameof(PositionChangedCommand));
        }
    }
    public DelegateCommand TextChangeCommand
    {
        get => _textChangeCommand;
        set
        {
            if (Equals(_textChangeCommand, value)) return;
            _textChangeCommand = value;
            OnPropertyChanged(nameof(TextChangeCommand));
        }
    }
    public DelegateCommand<GenericModel> OptionSelectedCommand
    {
        get => _optionSelectedCommand;
        set
        {
            if (Equals(_optionSelectedCommand, value)) return;
            _optionSelectedCommand = value;
            OnPropertyChanged(nameof(OptionSelectedCommand));
        }
    }

    #endregion

    #region Constructor

    public RegisterUpdateProfilePageViewModel(
        INavigationService navigationService,
        IEventAggregator eventAggregator,
        IPopupService popupService,
        IUserSource userSource,
        IHubSpotService hubSpotService,
        ICoupleSource coupleSource,
        IMainPageSource mainPageSource,
        INotificationSource notificationSource
    ) : base(
        navigationService,
        eventAggregator,
        popupService,
        userSource)
    {
        _hubSpotService = hubSpotService;
        _coupleSource = coupleSource;
        _mainPageSource = mainPageSource;
        _userSource = userSource;
        _notificationSource = notificationSource;

        // Copied once here, so later changes in the source do not reach this page.
        Colors = new List<string>(_mainPageSource.GetColors());

        // DelegateCommand takes a synchronous Action, so these async lambdas run fire-and-forget
        // and their exceptions are not observed by the caller.
        BackPageCommand = new DelegateCommand(async () => await MovePageAction(false));
        ChangeUserAvatarCommand = new DelegateCommand(async () => await ChangeUserAvatarAction());
        OptionSelectedCommand = new DelegateCommand<GenericModel>(OptionSelectedAction);
        NextPageCommand = new DelegateCommand(async () => await MovePageAction(true));
        PositionChangedCommand = new DelegateCommand(PositionChangedAction);
        TextChangeCommand = new DelegateCommand(async () => await TextChangeAction());
    }

    #endregion

    #region VisualOptions

    public override void OnAppearing()
    {
        base.OnAppearing();

        // Each time the page appears, the status bar is switched to the light style.
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }

    #endregion
    #region Navigation

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        // Only a fresh navigation loads the questionnaire; returning from a later page keeps the
        // answers already on screen instead of rebuilding the pages.
        var navigationMode = parameters.GetNavigationMode();

        if (navigationMode == NavigationMode.Back)
            return;

        if (navigationMode != NavigationMode.New)
            return;

        LoadPage();
        // Called without arguments, so the contact is recorded as a new, incomplete registration.
        await SetContactInHubSpot();
    }

    #endregion
    #region ManualMethods

    private void LoadPage()
    {
        // The pages are rebuilt from LoadPages each time, which also clears any Selected flags
        // left on earlier option lists.
        ConfigurationPages = new ObservableCollection<QuestionPagesModel>(LoadPages());
        TotalPages = ConfigurationPages.Count;
        // Indexing page 0 relies on LoadPages never returning an empty list.
        CurrentQuestion = ConfigurationPages[0];

        switch (User?.FirstName)
        {
            case not null:
                // A first name containing '@' is cleared to null, so the name page starts empty
                // and unanswered rather than prefilled with that value.
                Name = User.FirstName.Contains('@') ? null : User.FirstName;
                break;
        }

        // Position is still 0 here, so with five pages Progress becomes (0 + 1) / 5 = 0.2 and the
        // first color is used.
        SetProgressBarStatus(0);
        EvaluateCurrentQuestion();
    }
    public IEnumerable<QuestionPagesModel> LoadPages()
    {
        // The order of this list is the page order; Position indexes into it, and the last entry
        // is the page whose next press submits the form.
        return new List<QuestionPagesModel>
        {
            new()
            {
                Id = 0,
                Question = Translate.Text("WhatShouldWeCallYou"),
                HelpText = Translate.Text("WillAppearInTheApp"),
                PageType = PagesTypeEnum.Name
            },
            new()
            {
                Id = 1,
                Question = Translate.Text("SayPotato"),
                HelpText = Translate.Text("ThisWillProfilePicture"),
                PageType = PagesTypeEnum.Avatar
            },
            new()
            {
                Id = 2,
                Question = Translate.Text("WhenWereYouBorn"),
                HelpText = Translate.Text("WellImproveExperience"),
                PageType = PagesTypeEnum.DateOfBirth
            },
            new()
            {
                Id = 3,
                Question = Translate.Text("WhatGenderIdentifyWith"),
                HelpText = Translate.Text("WellUsePeersonalizeExperience"),
                PageType = PagesTypeEnum.Gender,
                Options = new ObservableCollection<GenericModel>(_mainPageSource.GetGenders())
            },
            new()
            {
                Id = 1,
                Question = Translate.Text("WouldYourRelationshipLike"),
                HelpText = Translate.Text("WellShowContentTailored"),
                PageType = PagesTypeEnum.RelationshipStatus,
                Options = new ObservableCollection<GenericModel>(GetCoupleStateOptions())
            }
        };
    }
    private void SetProgressBarStatus(int position)
    {
        try
        {
            // Progress is computed from the Position property, not the argument; for example,
            // Position 2 of 5 pages gives 3 / 5 = 0.6.
            Progress = (float)(Position + 1) / TotalPages;
            ProgressColor = Colors[position];
        }
        catch (Exception ex)
        {
            LocalEnv.Instance.Log.Error("Error setting progress bar color", ex);
            var random = new Random();
            ProgressColor = Colors[random.Next(0, Colors.Count)];
        }
    }
    private void EvaluateCurrentQuestion()
    {
        if (CurrentQuestion == null)
            return;

        // Any {0} placeholder in the translated question is replaced by the current Name; a null
        // Name formats as an empty string.
        var customQuestion = string.Format(CurrentQuestion.Question, Name);
        CurrentQuestion.CustomQuestion = customQuestion;

        // Recomputes whether the page is already answered, so moving back to a filled-in page
        // keeps next enabled.
        switch (CurrentQuestion.PageType)
        {
            case PagesTypeEnum.Name:
                IsAnswerQuestion = EvaluateText(Name);
                break;
            case PagesTypeEnum.Avatar:
                // The avatar page is optional, so it always counts as answered.
                IsAnswerQuestion = true;
                break;
            case PagesTypeEnum.DateOfBirth:
                // A null DateBirth prints as an empty string and fails; a year such as 1990
                // becomes "1990", which is long enough to pass.
                IsAnswerQuestion = EvaluateText(DateBirth.ToString());
                break;
            case PagesTypeEnum.Gender:
                IsAnswerQuestion = Gender != null;
                break;
            case PagesTypeEnum.RelationshipStatus:
                IsAnswerQuestion = CoupleState != null;
                break;
        }
    }

    #endregion
    #region AsyncMethods

    private async Task MovePageAction(bool forward)
    {
        if (forward)
        {
            // Submission happens only when next is pressed on the last page after
            // PositionChangedAction has set IsFinish.
            if (IsFinish && Position == TotalPages - 1)
            {
                await SendUserToBack();
                return;
            }

            // At the last page a forward move without IsFinish set does nothing.
            if (Position != TotalPages - 1)
                Position++;

            return;
        }

        // Going back from the first page is a no-op.
        if (Position != 0)
            Position--;
    }
    private async Task ChangeUserAvatarAction()
    {
        var photo = await _mainPageSource.SelectedPhoto(PopupService);
        // A null photo means the user made no selection, so nothing is uploaded.
        if (photo == null)
            return;

        await RunSafe(LoadUserAvatarAction(photo));
    }

    #endregion
    #region DelegateCommandActions

    private void PositionChangedAction()
    {
        // The flag is cleared first, then EvaluateCurrentQuestion sets it again for the new page.
        IsAnswerQuestion = false;
        CurrentQuestion = ConfigurationPages[Position];
        // IsFinish is true only while the last page is shown, which arms the submit branch in
        // MovePageAction.
        IsFinish = Position == TotalPages - 1;
        SetProgressBarStatus(Position);
        EvaluateCurrentQuestion();
    }
    private void OptionSelectedAction(GenericModel optionSelected)
    {
        var questions = CurrentQuestion?.Options;
        if (questions == null)
            return;

        var id = optionSelected.Id;

        // Gender and relationship pages store the option id; for example, choosing the "no couple"
        // option sets CoupleState to -1.
        if (CurrentQuestion?.PageType != null)
            switch (CurrentQuestion.PageType)
            {
                case PagesTypeEnum.Gender:
                    Gender = id;
                    break;
                case PagesTypeEnum.RelationshipStatus:
                    CoupleState = id;
                    break;
                case PagesTypeEnum.Name:
                case PagesTypeEnum.Avatar:
                case PagesTypeEnum.DateOfBirth:
                    break;
                default:
                    // Any other page type leaves the answer and the selection marks unchanged.
                    return;
            }

        // Exactly the options whose Id matches the tapped option are marked, so a previous
        // selection is cleared.
        foreach (var question in questions)
            question.Selected = question.Id == optionSelected.Id;

        IsAnswerQuestion = true;
    }
    private async Task TextChangeAction()
    {
        // Each text change waits half a second before validating; earlier calls are not cancelled,
        // so each one validates whatever value is current when its wait ends.
        await Task.Delay(500);

        if (CurrentQuestion?.PageType != null)
            switch (CurrentQuestion.PageType)
            {
                case PagesTypeEnum.Name:
                    IsAnswerQuestion = EvaluateText(Name);
                    break;
                case PagesTypeEnum.DateOfBirth:
                    // An empty year leaves IsAnswerQuestion as it was, and a typed year counts
                    // only if it appears in the list of possible years.
                    if (DateBirth != null)
                        IsAnswerQuestion = EvaluateDate(DateBirth.Value);
                    break;
            }
    }

    #endregion
    #region PrivateMethods

    private static bool EvaluateText(string text)
    {
        var isEmptyOrWhiteSpace = string.IsNullOrWhiteSpace(text);
        var isNullOrEmpty = string.IsNullOrEmpty(text);

        // Requires at least two non-whitespace-only characters; for example, "A" fails and "Al"
        // passes.
        return !isEmptyOrWhiteSpace && !isNullOrEmpty && text.Length > 1;
    }
    private static bool EvaluateDate(int date)
    {
        // An int's text is never empty, so the result depends only on whether the year's text
        // matches a Value in LoadPossibleYears.
        var isEmptyOrWhiteSpace = string.IsNullOrWhiteSpace(date.ToString());
        var isNullOrEmpty = string.IsNullOrEmpty(date.ToString());
        var isInRange = Libraries.Services.Timeago.Utils.LoadPossibleYears().Find(x => x.Value == date.ToString()) != null;

        return !isEmptyOrWhiteSpace && !isNullOrEmpty && isInRange;
    }
    private async Task LoadUserAvatarAction(string photo)
    {
        if (User == null)
            return;

        // The stored user is refreshed only when the upload reports success; a failed upload
        // leaves User unchanged.
        var response = await _userSource.UpdateUserAvatar(photo, User);
        if (!response)
            return;

        User = await UpdateUser();
    }

    #endregion
    #region Utils

    private IEnumerable<GenericModel> GetCoupleStateOptions()
    {
        var options = _coupleSource.GetCouplesStates().ToList();
        var noCoupleState = new GenericModel
        {
            Id = -1,
            Value = Translate.Text("NoCoupleRegisterText")
        };

        // The "no couple" entry is always placed after the source's states.
        return options.Append(noCoupleState);
    }
    private async Task SendUserToBack()
    {
        IsBusy = true;
        PopupService.Loading();

        // The nested couple detail keeps the raw value, including -1 for "no couple".
        var coupleDetail = new Dictionary<string, object>
        {
            { "couple_state", CoupleState }
        };

        var userFields = new Dictionary<string, object>
        {
            { "first_name", Name },
            { "date_of_birth", Libraries.Services.Timeago.Utils.ChangeYear(DateTime.Now, DateBirth) },
            { "gender", Gender },
            { "is_send_notifications", true },
            { "couple_detail", coupleDetail }
        };

        // At the top level, the "no couple" choice (-1) is sent as null instead of -1.
        userFields.Add("couple_state", CoupleState == -1 ? null : CoupleState);
        // Language comes from the user's culture as a two-letter code, or null when there is no
        // user.
        userFields.Add("language", User?.LanguageCulture.TwoLetterISOLanguageName);

        var updateResult = await _userSource.Updated(userFields);
        // On failure, the loading popup is hidden and an error is shown, and the user stays on the
        // last page to try again.
        if (!updateResult)
        {
            PopupService.HideLoading();
            IsBusy = false;
            await DisplayAlertPopup(SystemDialogs.GeneralErrorTitle, SystemDialogs.GetSectionFailed);
            return;
        }

        User = await UpdateUser();
        // The loading popup stays visible until the navigation has been awaited.
        await MakeNavigation();
        IsBusy = false;
        PopupService.HideLoading();
    }
    private async Task MakeNavigation()
    {
        // Passing false marks the registration as complete and records the relationship status.
        await SetContactInHubSpot(false);

        // Users who chose "no couple" go straight to the main page and get the welcome
        // notification, started concurrently with the navigation.
        if (CoupleState == -1)
        {
            await Task.WhenAll(
                SendWelcomeEmail(),
                NavigationService.NavigateAsync("/NavigationPage/MainPage")
            );

            return;
        }

        // Everyone else continues to partner linking, with the chosen couple state passed as
        // ObjectId.
        await NavigationService.NavigateAsync("/NavigationPage/LinkPartnerPage", new NavigationParameters
        {
            { "IsRegister", true },
            { "Skip", true },
            { "ObjectId", CoupleState }
        });
    }
    private async Task SendWelcomeEmail()
    {
        if (User == null)
            return;

        // The short delay holds the notification back briefly after the navigation that runs
        // alongside it has started.
        await Task.Delay(500);
        await _notificationSource.SendNotificationAsync(new NotificationModel
        {
            Code = "001A",
            UserIdToSendNotification = User.Id
        });
    }
    private async Task SetContactInHubSpot(bool isNewUser = true)
    {
        var user = GetUserLocal();
        var contactProperties = new Dictionary<string, object>
        {
            { "registro", isNewUser ? "Incompleto" : "Completado" }
        };

        if (isNewUser)
            contactProperties.Add("tipo_de_registro", "Nuevo");
        else if (CoupleState != null)
        {
            // Maps the stored id to a HubSpot label: -1 gives "Visitante", 1 gives "Dating" and
            // any other id gives "Estable".
            var relationshipStatus = CoupleState switch
            {
                -1 => "Visitante",
                1 => "Dating",
                _ => "Estable"
            };

            contactProperties.Add("estado_relacion", relationshipStatus);
        }

        await _hubSpotService.CreateContact(user, contactProperties);
    }

    #endregion
    
    #region SourceVariables

    /// <summary>
    /// Starts as an empty collection, so bindings have a list before LoadPage replaces it.
    /// </summary>
    private ObservableCollection<QuestionPagesModel> _configurationPages = new();
    private DelegateCommand _backPageCommand;
    private DelegateCommand _changeUserAvatarCommand;
    private DelegateCommand _nextPageCommand;
    private DelegateCommand _positionChangedCommand;
    private DelegateCommand _textChangeCommand;
    private DelegateCommand<GenericModel> _optionSelectedCommand;

    #endregion
}
