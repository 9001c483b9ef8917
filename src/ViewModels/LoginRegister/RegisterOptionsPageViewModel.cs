/*
 * View model for the register-options screen: commands flip NewUser, navigate to the login,
 * register or template pages, or open the terms and privacy addresses in a browser. On New or Back
 * navigation, LoadPage sets EnableGoToButton to true and copies an optional "NewUser" parameter
 * into NewUser, so a page that goes back with NewUser false sets it false here. OnAppearing
 * publishes the light app style through the event aggregator.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System.Threading.Tasks;
using velvivan.Models.User;
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.i18n;
using velvivan.Utils;

namespace velvivan.ViewModels.LoginRegister;

public class RegisterOptionsPageViewModel : ViewModelBase
{
    private bool _enableGoToButton;
    private bool EnableGoToButton
    {
        get => _enableGoToButton;
        set
        {
            if (_enableGoToButton == value) return;
            SetProperty(ref _enableGoToButton, value);
        }
    }

    private bool _newUser;
    public bool NewUser
    {
        get => _newUser;
        set
        {
            if (_newUser == value) return;
            SetProperty(ref _newUser, value);
        }
    }

    private DelegateCommand _changeLoginRegisterStateCommand;
    public DelegateCommand ChangeLoginRegisterStateCommand
    {
        get => _changeLoginRegisterStateCommand;
        set
        {
            if (Equals(_changeLoginRegisterStateCommand, value))
                return;

            _changeLoginRegisterStateCommand = value;
            OnPropertyChanged();
        }
    }

    public DelegateCommand LoginGoogleCommand { get; }

    public DelegateCommand LoginWithEmailCommand { get; }

    public DelegateCommand PoliciesAndPrivacyCommand { get; }

    public DelegateCommand RegisterWithEmailCommand { get; }

    public DelegateCommand TermsAndUseCommand { get; }

    public RegisterOptionsPageViewModel(INavigationService navigationService, 
        IEventAggregator eventAggregator,
        IPopupService popupService, 
        IUserSource userSource) : base(navigationService, eventAggregator, popupService, userSource)
    {
        // Each run flips NewUser; the setter only raises a change notification when the value
        // actually differs.
        ChangeLoginRegisterStateCommand = new DelegateCommand(() => NewUser = !NewUser);
        
        // LoginGoogleAction only navigates to TemplatePage.
        LoginGoogleCommand = new DelegateCommand(async () => await LoginGoogleAction());

        LoginWithEmailCommand = new DelegateCommand(async () => 
            await NavigateTo("LoginPage"));
        
        // The address comes from the translation table under this key rather than from a literal
        // here.
        TermsAndUseCommand = new DelegateCommand(async () => 
            await NavigationUtil.OpenBrowser(Translate.Text("TermsAndUseUrl")));

        PoliciesAndPrivacyCommand = new DelegateCommand(async () => 
            await NavigationUtil.OpenBrowser(Translate.Text("PoliciesAndPrivacyUrl")));
        
        RegisterWithEmailCommand = new DelegateCommand(async () =>
            await NavigateTo("RegisterPage"));
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }

    public override void OnNavigatedTo(INavigationParameters parameters)
    {
        // New and Back both reload the page state; any other navigation mode leaves it untouched.
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.New:
                LoadPage(parameters);
                break;
            case NavigationMode.Back:
                LoadPage(parameters);
                break;
        }
    }
    
    private void LoadPage(INavigationParameters parameters)
    {
        EnableGoToButton = true;
        
        // When the key is absent NewUser keeps its previous value; with it, e.g. RegisterPage
        // going back with false, NewUser becomes false.
        if (parameters.ContainsKey("NewUser"))
            NewUser = parameters.GetValue<bool>("NewUser");
    }

    private async Task LoginGoogleAction()
    {
        await NavigationService.NavigateAsync("TemplatePage");
    }
}
