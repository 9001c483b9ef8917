/*
 * Backs the purchase-success page. It switches the status bar style to dark when the page appears,
 * and its single command sends the user to the main page.
 */
namespace velvivan.ViewModels.Purchases;

public class SuccessGoPremiumPageViewModel : ViewModelBase
{
    private DelegateCommand _goToHomeCommand;
    public DelegateCommand GoToHomeCommand
    {
        get => _goToHomeCommand;
        set
        {
            if (Equals(_goToHomeCommand, value))
            {
                return;
            }

            _goToHomeCommand = value;
            OnPropertyChanged(nameof(GoToHomeCommand));
        }
    }

    public SuccessGoPremiumPageViewModel(INavigationService navigationService,
        IEventAggregator eventAggregator,
        IPopupService popupService,
        IUserSource userSource) : base(navigationService, eventAggregator, popupService, userSource)
    {
        GoToHomeCommand = new DelegateCommand(async () => await GoToHomeAction());
    }
    
    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, Constants.Enums.AppStyle.Dark);
    }

    private async Task GoToHomeAction()
    {
        // The leading slash makes this an absolute navigation that rebuilds the stack as
        // NavigationPage then MainPage, so back does not return here.
        await NavigationService.NavigateAsync("/NavigationPage/MainPage");
    }
}
