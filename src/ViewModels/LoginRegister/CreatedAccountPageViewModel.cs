/*
 * Post-registration confirmation page. When the page appears, it switches the app style to light
 * through the event aggregator and logs a "register" analytics event. Its single command moves on
 * to the profile-update page. Navigation, events and popups come from the base class; the
 * analytics service is injected here and used only in OnAppearing.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System.Threading.Tasks;
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Firebase;
using velvivan.Models.User;
using velvivan.Utils;

namespace velvivan.ViewModels.LoginRegister;

public class CreatedAccountPageViewModel : ViewModelBase
{
    private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
    private DelegateCommand _goToEditProfileCommand;

    public DelegateCommand GoToEditProfileCommand
    {
        get => _goToEditProfileCommand;
        set
        {
            if (Equals(_goToEditProfileCommand, value))
            {
                return;
            }

            _goToEditProfileCommand = value;
            OnPropertyChanged(nameof(GoToEditProfileCommand));
        }
    }

    public CreatedAccountPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
        IPopupService popupService, IUserSource userSource, IFirebaseAnalyticsService firebaseAnalyticsService) :
        base(navigationService, eventAggregator, popupService, userSource)
    {
        _firebaseAnalyticsService = firebaseAnalyticsService;
        // The async lambda becomes an async void delegate, so an exception thrown while navigating
        // is not returned to the command's caller.
        GoToEditProfileCommand = new DelegateCommand(async () => await GoToEditProfileAction());
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
        // This runs on every appearance, so coming back to this page logs the event again.
        _firebaseAnalyticsService.LogEvent("register");
    }

    private async Task GoToEditProfileAction()
    {
        // The leading slash makes this an absolute navigation, which replaces the current stack
        // rather than pushing onto it.
        await NavigationService.NavigateAsync("/NavigationPage/RegisterUpdateProfilePage");
    }
}
