/*
 * Presents the benefits of moving a couple to the stable state and carries out that change. A new
 * navigation sends the user back when there is no couple detail or the couple is already stable;
 * otherwise it fills Benefits with five translated entries. The command updates the couple state
 * through the user source and re-reads the user into this view model and the current session. It
 * switches to confirmation mode through IsPassStableVersion once the state reads Stable. In that
 * mode the command goes back, and leaving the page adds Action=PassStable to the navigation
 * parameters.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Session;
using velvivan.Models;
using velvivan.Models.Dialogs;
using velvivan.Models.User;
using velvivan.Utils;

namespace velvivan.ViewModels.LinkPartner;

public class PassStablePageViewModel : ViewModelBase
{
    private readonly IUserSource _userSource;

    public PassStablePageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
        IPopupService popupService, IUserSource userSource) : base(navigationService, eventAggregator, popupService, userSource)
    {
        _userSource = userSource;
        PassStableCommand = new DelegateCommand(async () =>  await PassStableAction());
    }

    #region -- Public properties --

    private List<GenericModel> _benefits;
    public List<GenericModel> Benefits
    {
        get => _benefits;
        set
        {
            if (Equals(_benefits, value)) return;
            _benefits = value;
            OnPropertyChanged();
        }
    }

    private bool _isPassStableVersion;
    public bool IsPassStableVersion
    {
        get => _isPassStableVersion;
        set
        {
            if (_isPassStableVersion == value) return;
            _isPassStableVersion = value;
            OnPropertyChanged();
        }
    }

    private DelegateCommand _passStableCommand;
    public DelegateCommand PassStableCommand
    {
        get => _passStableCommand;
        set
        {
            if (Equals(_passStableCommand, value)) return;
            _passStableCommand = value;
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

    /// <summary>
    /// The override is async void, so navigation continues while LoadPage is still awaiting.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.Back:
                break;
            case NavigationMode.New:
                await LoadPage();
                break;
        }
    }

    public override void OnNavigatedFrom(INavigationParameters parameters)
    {
        base.OnNavigatedFrom(parameters);
        // The previous page receives this flag only after the state has become Stable here.
        if (IsPassStableVersion) parameters.Add("Action", "PassStable");
    }
    #endregion -- Overrides --

    #region -- Private helpers --
    private async Task LoadPage()
    {
        // A page for passing to stable makes no sense without couple data or when the couple is
        // already stable, so it backs out.
        if (User?.CoupleDetail == null || User.CoupleDetail.CoupleState == CoupleStateEnum.Stable)
        {
            await GoBack(false, true);
            return;
        }
        LoadBenefits();
    }

    #endregion-- Private helpers --

    private void LoadBenefits()
    {
        Benefits =
        [
            new GenericModel
            {
                Id = 1,
                Value = Translate.Text("GoNextLevelChanges1")
            },
            new GenericModel
            {
                Id = 2,
                Value = Translate.Text("GoNextLevelChanges2")
            },
            new GenericModel
            {
                Id = 3,
                Value = Translate.Text("GoNextLevelChanges3")
            },
            new GenericModel
            {
                Id = 4,
                Value = Translate.Text("GoNextLevelChanges4")
            },
            new GenericModel
            {
                Id = 5,
                Value = Translate.Text("GoNextLevelChanges5")
            }
        ];
    }

    private async Task PassStableAction()
    {
        if (!IsConnectionInternet()) return;
        // After a successful change, the same command acts as a finish button and only navigates
        // back.
        if (IsPassStableVersion) await GoBack(false, false);
        else
        {
            await RunSafe(PassStableAndUpdateUser());
            // The result is judged from the re-read user rather than from the update call; any
            // other outcome shows an alert with an empty title and message.
            if (User is { CoupleDetail.CoupleState: CoupleStateEnum.Stable })
                IsPassStableVersion = true;
            else await DisplayAlertPopup(string.Empty, string.Empty);
        }
    }

    private async Task PassStableAndUpdateUser()
    {
        // The update body nests couple_state inside a couple_detail object.
        var coupleDetail = new Dictionary<string, object>
        {
            { "couple_state", 0 }
        };
        
        var dict = new Dictionary<string, object>
        {
            { "couple_detail", coupleDetail }
        };
        
        await _userSource.Updated(dict);
        // If the re-read returns null, the session keeps its previous user while this view model's
        // User becomes null, so PassStableAction then shows the alert.
        User = await _userSource.Get();
        if (User == null) return;
        LocalEnv.Instance.CurrentSession.User = User;
    }
}
