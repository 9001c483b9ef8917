/*
 * Drives a rotating onboarding carousel of three translated welcome items and offers two commands
 * that open the register options page. The constructor builds the commands, fills the item list,
 * stores its count in TotalPages and creates a DeviceTimer that calls NextPageAction every five
 * seconds. NextPageAction advances Position, wrapping back to the first item after the last, and
 * then restarts the timer. The navigation overrides start, restart or stop that timer as the page
 * is entered, returned to or left.
 */
#nullable enable
using Prism.Commands;
using Prism.Events;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models;
using velvivan.Models.User;
using velvivan.Utils;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Prism.Navigation;
using Prism.Services;

namespace velvivan.ViewModels.LoginRegister;

public class WelcomePageViewModel : ViewModelBase
{
    #region -- Attributes --

    private DeviceTimer? _timer;
    /// <summary>
    /// Value is in milliseconds: 5 * 1000 = 5000, which the constructor turns into a five-second
    /// timer interval.
    /// </summary>
    private const int TimeToWait = 5 * 1000;

    /// <summary>
    /// Holds WelcomeItemsList.Count as read once in the constructor, so replacing the list later
    /// does not update it.
    /// </summary>
    private int _totalPages;
    private ObservableCollection<GenericModel> _welcomeItemsList = new();

    /// <summary>
    /// Zero-based index of the shown item, which NextPageAction keeps between 0 and TotalPages - 1.
    /// </summary>
    private int _position;

    #endregion

    #region -- Public properties --

    private DeviceTimer? Timer
    {
        get => _timer;
        set
        {
            if (Equals(_timer, value)) return;
            _timer = value;
            OnPropertyChanged();
        }
    }

    private int TotalPages
    {
        get => _totalPages;
        set
        {
            if (_totalPages == value) return;
            _totalPages = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<GenericModel> WelcomeItemsList
    {
        get => _welcomeItemsList;
        set
        {
            if (Equals(_welcomeItemsList, value)) return;
            _welcomeItemsList = value;
            OnPropertyChanged();
        }
    }

    public int Position
    {
        get => _position;
        set
        {
            if (_position == value) return;
            _position = value;
            OnPropertyChanged();
        }
    }

    #endregion

    #region -- ICommands --

    private DelegateCommand? _goToLoginCommand;

    public DelegateCommand? GoToLoginCommand
    {
        get => _goToLoginCommand;
        set
        {
            if (Equals(_goToLoginCommand, value)) return;
            _goToLoginCommand = value;
            OnPropertyChanged();
        }
    }

    private DelegateCommand? _goToRegisterCommand;

    public DelegateCommand? GoToRegisterCommand
    {
        get => _goToRegisterCommand;
        set
        {
            if (Equals(_goToRegisterCommand, value)) return;
            _goToRegisterCommand = value;
            OnPropertyChanged();
        }
    }

    #endregion

    #region -- Constructor --

    public WelcomePageViewModel(
        INavigationService navigationService,
        IEventAggregator eventAggregator,
        IPopupService popupService,
        IUserSource userSource) : base(navigationService, eventAggregator,
        popupService, userSource)
    {
        GoToLoginCommand = new DelegateCommand(async () => await GoToLoginAction());
        GoToRegisterCommand = new DelegateCommand(async () => await GoToRegisterAction());

        // The list must be filled before TotalPages is read from it, and both are set before the
        // timer is created.
        WelcomeItemsList = InitializeWelcomeItemsList();

        TotalPages = WelcomeItemsList.Count;
        Timer = new DeviceTimer(async () => await NextPageAction(), TimeSpan.FromMilliseconds(TimeToWait));
    }

    #endregion

    #region -- Overrides Methods --

    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Dark);
    }

    /// <summary>
    /// A back navigation restarts the timer and a new navigation starts it; any other mode leaves
    /// the timer untouched.
    /// </summary>
    public override void OnNavigatedTo(INavigationParameters parameters)
    {
        var mode = parameters.GetNavigationMode();
        switch (mode)
        {
            case NavigationMode.Back:
                Timer?.Restart();
                break;
            case NavigationMode.New:
                Timer?.Start();
                break;
        }
    }

    public override void OnNavigatedFrom(INavigationParameters parameters)
    {
        // Stops automatic page advancing while another page is shown; returning by back navigation
        // restarts it.
        Timer?.Stop();
        base.OnNavigatedFrom(parameters);
    }

    #endregion
    #region -- Private helpers --

    private static ObservableCollection<GenericModel> InitializeWelcomeItemsList()
    {
        return new ObservableCollection<GenericModel>
        {
            new()
            {
                Image = "onboarding_1.png",
                Text = Translate.Text("WelcomeTitle1"),
                Description = Translate.Text("WelcomeDescription1"),
            },
            new()
            {
                Image = "onboarding_2.png",
                Text = Translate.Text("WelcomeTitle2"),
                Description = Translate.Text("WelcomeDescription2"),
            },
            new()
            {
                Image = "onboarding_3.png",
                Text = Translate.Text("WelcomeTitle3"),
                Description = Translate.Text("WelcomeDescription3"),
            }
        };
    }

    private async Task GoToLoginAction()
    {
        // Login and register go to the same page; only register sends NewUser = true, so that
        // parameter is what tells the two paths apart.
        await NavigationService.NavigateAsync("RegisterOptionsPage");
    }

    private async Task GoToRegisterAction()
    {
        var parameters = new NavigationParameters { { "NewUser", true } };
        await NavigationService.NavigateAsync("RegisterOptionsPage", parameters);
    }

    private async Task NextPageAction()
    {
        // Waits 200 ms before changing Position on each timer tick.
        await Task.Delay(200);
        // With three items Position cycles 0 → 1 → 2 → 0. The else branch runs for every other
        // value and simply increments.
        if (Position == TotalPages - 1) Position = 0;
        else if (Position != TotalPages - 1) Position++;
        // Restarting after each advance resets the five-second wait before the next change.
        Timer?.Restart();
    }

    #endregion

}
