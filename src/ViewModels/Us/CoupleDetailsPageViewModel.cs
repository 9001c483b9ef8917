/*
 * Backs a page that shows and edits the current user's couple details. Each time the page appears,
 * it fills the coexistence and number-of-children picker lists from the couple source, selects the
 * options matching the user's stored couple detail, and sets a translated couple-state label and
 * an anniversary date. The picker commands recompute SaveChanges by comparing both selections with
 * the stored values. The update command sends them through the user source, sets IsReloaded and
 * navigates back. The unlink command checks for a couple, asks for confirmation and a connection,
 * then calls UnlinkCouple. IsReloaded makes OnNavigatedFrom pass an Action of ReloadUser, and the
 * same parameter arriving on back navigation refreshes User and reloads the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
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
using velvivan.ViewModels.Home;
using velvivan.Views.Dialogs;

namespace velvivan.ViewModels.Us;

public class CoupleDetailsPageViewModel : MainBaseViewModel
{
    private readonly ICoupleSource _coupleSource;
    /// <summary>
    /// Kept as a field as well as passed to the base constructor, because UpdateUserCoupleData
    /// sends the couple-detail update through it.
    /// </summary>
    private readonly IUserSource _userSource;
    
    /// <summary>
    /// Set after a save attempt or a confirmed unlink, and read in OnNavigatedFrom to ask the
    /// previous page to reload the user.
    /// </summary>
    private bool _isReloaded;
    private GenericModel? _couexistenceType;
    private GenericModel? _numberOfChildren;
    /// <summary>
    /// Filled in LoadPage before the selections are resolved, so CoexistenceType and
    /// NumberOfChildren are instances taken from these lists rather than new objects.
    /// </summary>
    private List<GenericModel>? _couexistenceValues;
    private List<GenericModel>? _numberOfChildrenValues;
    /// <summary>
    /// True while either picker differs from the stored couple detail; UpdateCoupleAction saves
    /// only when it is set.
    /// </summary>
    private bool _saveChanges;
    private string? _anniversaryDate;
    private string? _couexistenceState;
    private DelegateCommand? _unlinkPartnerCommand;
    private DelegateCommand? _updateCoupleCommand;
    private DelegateCommand<GenericModel>? _couexistenceChangedCommand;
    private DelegateCommand<GenericModel>? _numberOfChildrenChangedCommand;

    private bool IsReloaded
    {
        get => _isReloaded;
        set
        {
            if (_isReloaded == value) return;
            _isReloaded = value;
            OnPropertyChanged(nameof(IsReloaded));
        }
    }

    public GenericModel? CoexistenceType
    {
        get => _couexistenceType;
        set
        {
            if (Equals(_couexistenceType, value)) return;
            _couexistenceType = value;
            OnPropertyChanged(nameof(CoexistenceType));
        }
    }

    public GenericModel? NumberOfChildren
    {
        get => _numberOfChildren;
        set
        {
            if (Equals(_numberOfChildren, value)) return;
            _numberOfChildren = value;
            OnPropertyChanged(nameof(NumberOfChildren));
        }
    }

    public List<GenericModel>? CoexistenceValues
    {
        get => _couexistenceValues;
        set
        {
            if (Equals(_couexistenceValues, value)) return;
            _couexistenceValues = value;
            OnPropertyChanged(nameof(CoexistenceValues));
        }
    }

    public List<GenericModel>? NumberOfChildrenValues
    {
        get => _numberOfChildrenValues;
        set
        {
            if (Equals(_numberOfChildrenValues, value)) return;
            _numberOfChildrenValues = value;
            OnPropertyChanged(nameof(NumberOfChildrenValues));
        }
    }

    public bool SaveChanges
    {
        get => _saveChanges;
        set
        {
            if (_saveChanges == value) return;
            _saveChanges = value;
            OnPropertyChanged(nameof(SaveChanges));
        }
    }

    public string? AnniversaryDate
    {
        get => _anniversaryDate;
        set
        {
            // string.Equals handles null on either side, so switching between null and a date
            // still raises the change.
            if (string.Equals(_anniversaryDate, value)) return;
            _anniversaryDate = value;
            OnPropertyChanged(nameof(AnniversaryDate));
        }
    }

    public string? CoupleState
    {
        get => _couexistenceState;
        set
        {
            if (string.Equals(_couexistenceState, value)) return;
            _couexistenceState = value;
            OnPropertyChanged(nameof(CoupleState));
        }
    }
    
    
    public DelegateCommand? UnlinkPartnerCommand
    {
        get => _unlinkPartnerCommand;
        set
        {
            if (Equals(_unlinkPartnerCommand, value)) return;
            _unlinkPartnerCommand = value;
            OnPropertyChanged(nameof(UnlinkPartnerCommand));
        }
    }
    
    public DelegateCommand? UpdateCoupleCommand
    {
        get => _updateCoupleCommand;
        set
        {
            if (Equals(_updateCoupleCommand, value)) return;
            _updateCoupleCommand = value;
            OnPropertyChanged(nameof(UpdateCoupleCommand));
        }
    }

    public DelegateCommand<GenericModel>? CoexistenceChangedCommand
    {
        get => _couexistenceChangedCommand;
        set
        {
            if (Equals(_couexistenceChangedCommand, value)) return;
            _couexistenceChangedCommand = value;
            OnPropertyChanged(nameof(CoexistenceChangedCommand));
        }
    }
    
    public DelegateCommand<GenericModel>? NumberOfChildrenChangedCommand
    {
        get => _numberOfChildrenChangedCommand;
        set
        {
            if (Equals(_numberOfChildrenChangedCommand, value)) return;
            _numberOfChildrenChangedCommand = value;
            OnPropertyChanged(nameof(NumberOfChildrenChangedCommand));
        }
    }
    
    public CoupleDetailsPageViewModel(
        INavigationService navigationService, IEventAggregator eventAggregator,
        IPopupService popupService, IUserSource userSource,
        ICoupleSource coupleSource) : base(navigationService, eventAggregator, popupService, userSource)
    {
        _coupleSource = coupleSource;
        _userSource = userSource;
        
        // The async lambdas are run by a DelegateCommand built from a plain Action, so the command
        // returns before the awaited work completes.
        UpdateCoupleCommand = new DelegateCommand(async () =>
            await UpdateCoupleAction());
        
        UnlinkPartnerCommand = new DelegateCommand(async () =>
            await UnlinkPartnerAction());
        
        CoexistenceChangedCommand = new DelegateCommand<GenericModel>(CoexistenceChangedAction);
        
        NumberOfChildrenChangedCommand = new DelegateCommand<GenericModel>(NumberOfChildrenChangedAction);
    }

    /// <summary>
    /// Runs LoadPage on every appearance, so the pickers are reset to the stored values and any
    /// choices that were not saved are replaced.
    /// </summary>
    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
        LoadPage();
    }

    /// <summary>
    /// Only back navigation is handled; other navigation modes do nothing here.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.Back:
                await ReloadPage(parameters);
                break;
        }
    }

    public override void OnNavigatedFrom(INavigationParameters parameters)
    {
        // Passes the flag back to the page being returned to, which reads it the same way
        // ReloadPage does below.
        if (IsReloaded) 
            parameters.Add("Action", "ReloadUser");
    }

    private async Task ReloadPage(INavigationParameters parameters)
    {
        // Missing keys are checked first so that GetValue is only called when the Action key
        // exists.
        if (!parameters.ContainsKey("Action")) return;
        if (parameters.GetValue<string>("Action") == "ReloadUser")
            await RunSafe(ReloadUserInformation());
    }
    
    /// <summary>
    /// The lists must be loaded before LoadCoupleInformation, because the selections are looked up
    /// by Id inside them.
    /// </summary>
    private void LoadPage()
    {
        CoexistenceValues = _coupleSource.GetCoexistence().ToList();
        NumberOfChildrenValues = _coupleSource.GetCoupleNumberOfChildren().ToList();
        LoadStepsUserCard(User);
        LoadCoupleInformation();
    }

    private void LoadCoupleInformation()
    {
        CoupleState = GetCoupleStateByUser(User);
        // The date is formatted with the current culture's short format, and is null when the user
        // has no couple detail.
        AnniversaryDate = User?.CoupleDetail?.Created.ToShortDateString();
        // Find returns null when no option has the stored Id, which leaves the picker with no
        // selection.
        CoexistenceType = CoexistenceValues?.Find(coexistence => coexistence.Id == User?.CoupleDetail?.CoupleCoexistenceType);
        NumberOfChildren = NumberOfChildrenValues?.Find(number => number.Id == User?.CoupleDetail?.NumberOfChildren);
    }

    private async Task ReloadUserInformation()
    {
        // User is replaced before LoadPage so that the lists and selections are rebuilt from the
        // refreshed data.
        User = await UpdateUser();
        LoadPage();
    }

    /// <summary>
    /// Returns the NoCouple text when there is no couple detail. The Other state uses the
    /// WeAreCoworkers key. Any unlisted enum value is logged and produces an empty label.
    /// </summary>
    private static string GetCoupleStateByUser(UserModel? user)
    {
        if (user?.CoupleDetail == null)
            return Translate.Text("NoCouple");
        switch (user.CoupleDetail.CoupleState)
        {
            case CoupleStateEnum.Stable:
                return Translate.Text("SelectStableCouple");
            case CoupleStateEnum.Dating:
                return Translate.Text("DatingCouple");
            case CoupleStateEnum.Friendly:
                return Translate.Text("WeAreFriends");
            case CoupleStateEnum.Family:
                return Translate.Text("WeAreFamilyMembers");
            case CoupleStateEnum.Other:
                return Translate.Text("WeAreCoworkers");
            default:
                LocalEnv.Instance.Log.Error($"Error managing the CoupleState value: {user.CoupleDetail.CoupleState}");
                return "";
        }
    }

    /// <summary>
    /// Save is enabled while either picker differs from the stored value: the new coexistence type
    /// or the children count picked before.
    /// </summary>
    private void CoexistenceChangedAction(GenericModel optionSelected)
    {
        // Uses the option passed in rather than CoexistenceType for this picker. Example: stored
        // type 2 and children 1, with 1 selected; picking 2 gives false, while picking 3 gives
        // true.
        SaveChanges = optionSelected.Id != User?.CoupleDetail?.CoupleCoexistenceType
                      || NumberOfChildren?.Id != User?.CoupleDetail?.NumberOfChildren;
    }

    /// <summary>
    /// Same rule as CoexistenceChangedAction, from the children picker's side.
    /// </summary>
    private void NumberOfChildrenChangedAction(GenericModel optionSelected)
    {
        // When the user has no couple detail, the stored side is null, so any selected option with
        // a non-null Id turns saving on.
        SaveChanges = optionSelected.Id != User?.CoupleDetail?.NumberOfChildren
                      || CoexistenceType?.Id != User?.CoupleDetail?.CoupleCoexistenceType;
    }

    private async Task UpdateCoupleAction()
    {
        if (SaveChanges)
        {
            await RunSafe(UpdateUserCoupleData());
            // Set once RunSafe returns, so the previous page is asked to reload even if the update
            // only logged an error.
            IsReloaded = true;
            await GoBack(false, false);
        }
        else
            await DisplayAlertPopup(Translate.Text("Save"), Translate.Text("NoDataToSave"));
    }

    private async Task UpdateUserCoupleData()
    {
        try
        {
            // The guard checks User.Couple, not CoupleDetail, and returns without a request or an
            // alert.
            if (User?.Couple is null) return;
            
            // The request nests both Ids under couple_detail; a picker with no selection sends a
            // null value for its key.
            Dictionary<string, dynamic?> parameters = new Dictionary<string, dynamic?>()
            {
                { "couple_detail", new Dictionary<string, dynamic?>()
                    {
                        { "couple_coexistence_type", CoexistenceType?.Id },
                        { "number_of_children", NumberOfChildren?.Id }
                    }
                }
            };
            await _userSource.Updated(parameters);
        }
        catch (Exception e)
        {
            // Failures are logged with the exception message and an alert popup is shown instead
            // of rethrowing.
            LocalEnv.Instance.Log.Error($"Error in update couple info: '{e.Message}'");
            await DisplayAlertPopup("", "");
        }
    }

    private async Task UnlinkPartnerAction()
    {
        if (User == null || User.IsCouple == false )
        {
            LocalEnv.Instance.Log.Error($"Error, the user: {User}, do not have a couple");
            await DisplayAlertPopup("", Translate.Text("UnlinkNoCoupleToast"));
            return;
        }
        
        // The && short-circuits, so no confirmation is shown and nothing is sent when CoupleName
        // is null.
        if (User.CoupleName != null && await ConfirmUnlinkPartner())
            await RunSafe(SendUnlinkCoupleRequest());
    }

    private async Task<bool> ConfirmUnlinkPartner()
    {
        // Counts as confirmed only when the popup returns a PopupResults whose Action is true; any
        // other result, including null, counts as a refusal.
        return await PopupService.Show(new InformationPopup(new PopupParameters
            {
                Image = "unpair_partner.png",
                Title = Translate.Text("UnlinkPartnerDialogTitle"),
                Message = string.Format(Translate.Text("UnlinkPartnerDialogText"), User?.CoupleName),
                ButtonText = Translate.Text("UnlinkYes"),
                SecondaryButtonText = Translate.Text("UnlinkNo"),
                CenterContent = true,
                CenterButtons = true
            })) is PopupResults { Action: true };
    }

    private async Task SendUnlinkCoupleRequest()
    {
        // The connection is checked before calling the couple source, and the user stays on the
        // page after the alert.
        if (!IsConnectionInternet())
        {
            await DisplayAlertPopup("", Translate.Text("NoInternetConnection"));
            return;
        }

        var updatedUser = await _coupleSource.UnlinkCouple(User);
        // Success is judged from the returned user having no Couple. A null result or a
        // still-linked user leaves the page open with IsReloaded unchanged.
        if (updatedUser == null || updatedUser.Couple != null) return;
        
        IsReloaded = true;
        // Navigates back through NavigationService directly, whereas the save path uses GoBack.
        await NavigationService.GoBackAsync();
    }
}
