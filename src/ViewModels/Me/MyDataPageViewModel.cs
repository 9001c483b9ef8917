/*
 * Backs a profile-editing page. On first navigation it fills the option lists for country, birth
 * year, gender and discovery source, then selects the entries that match the current User; the
 * lists must be loaded first because each selection is looked up inside its list. Saving checks
 * the email and first name, sends only the filled-in fields to the user source as a dictionary,
 * fetches the User again and navigates back with a translated confirmation. Failures are reported
 * to crash tracking: a failed load leaves the page, while a failed save shows an alert and keeps
 * the page open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CountryData.Standard;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Libraries.Services.Timeago;
using velvivan.Libraries.Session;
using velvivan.Models;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.ViewModels.Home.Main;

namespace velvivan.ViewModels.Me;

public class MyDataPageViewModel : ViewModelBase
{
    private readonly IUserSource _userSource;
    private readonly IMainPageSource _mainPageSource;

    /// <summary>
    /// Each property setter here returns early when the new value equals the stored one, so change
    /// notifications fire only on real changes; string properties compare ordinally.
    /// </summary>
    private int ClickCount
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(ClickCount));
        }
    }

    public GenericModel UserCountry
    {
        get;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(UserCountry));
        }
    }

    public GenericModel UserGender
    {
        get;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(UserGender));
        }
    }

    public GenericModel UserVelvivanDiscover
    {
        get;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(UserVelvivanDiscover));
        }
    }

    public List<GenericModel> BirthValues
    {
        get;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(BirthValues));
        }
    }

    public List<GenericModel> CountryValues
    {
        get;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(CountryValues));
        }
    }

    public List<GenericModel> GenderValues
    {
        get;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(GenderValues));
        }
    }

    public List<GenericModel> VelvivanDiscoverValues
    {
        get;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(VelvivanDiscoverValues));
        }
    }

    public string UserEmail
    {
        get;
        set
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;
            field = value;
            OnPropertyChanged(nameof(UserEmail));
        }
    }

    public int? UserBirthYear
    {
        get;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(UserBirthYear));
        }
    }

    public string UserFirstName
    {
        get;
        set
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;
            field = value;
            OnPropertyChanged(nameof(UserFirstName));
        }
    }

    public DelegateCommand SaveUserDataCommand
    {
        get;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(SaveUserDataCommand));
        }
    }

    public MyDataPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
        IPopupService popupService, IUserSource userSource, IMainPageSource mainPageSource)
        : base(navigationService, eventAggregator, popupService, userSource)
    {
        _userSource = userSource;
        _mainPageSource = mainPageSource;
        
        SaveUserDataCommand = new DelegateCommand(async () =>
            await RunSafe(SaveUserDataAction(), true));
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        // Loading runs only for a new navigation, so coming back to this page from another one
        // keeps the user's unsaved edits instead of reloading them from User.
        if (parameters.GetNavigationMode() == NavigationMode.New) await LoadPage();
    }

    private async Task LoadPage()
    {
        try
        {
            // Without an email nothing is loaded, and every field and option list stays unset.
            if (User?.Email == null) return;

            UserEmail = User.Email;
            UserFirstName = User?.FirstName ?? string.Empty;
            // The option lists are assigned before LoadUserInformation because it picks each
            // selection by searching these lists; a list that is still null leaves its selection
            // null.
            CountryValues = LoadCountries();
            BirthValues = Libraries.Services.Timeago.Utils.LoadPossibleYears();
            GenderValues = _mainPageSource.GetGenders().ToList();
            VelvivanDiscoverValues = _userSource.GetDiscoverVelvivan().ToList();
            LoadUserInformation();
        }
        catch (Exception ex)
        {
            // Any error while loading is tracked and the page is left, rather than showing a
            // half-filled form.
            Crashes.TrackError(ex);
            await GoBack(false, true);
        }
    }

    /// <summary>
    /// Ids are positions in the order CountryHelper returns the countries: the first gets Id 0, the
    /// second 1, and so on. Because the Id only reflects order, the user's country is matched and
    /// saved by its name, not by Id.
    /// </summary>
    private static List<GenericModel> LoadCountries()
    {
        var countries = new List<GenericModel>();
        var index = 0;

        foreach (var country in new CountryHelper().GetCountryData())
        {
            countries.Add(new GenericModel { Id = index, Value = country.CountryName });
            index++;
        }

        return countries;
    }

    private void LoadUserInformation()
    {
        if (User == null) return;

        var birthYear = FindBirthYear();

        // A birth year is set only if it appears in BirthValues. A DateOfBirth in 1990 finds the
        // entry "1990" and yields 1990, while a year outside the list or a missing date leaves
        // UserBirthYear null.
        UserBirthYear = birthYear == null ? null : int.Parse(birthYear);
        // Gender and discovery source are matched by Id against the User's stored values, and
        // country by its display name; a value with no match yields null.
        UserGender = GenderValues?.Find(gender => gender.Id == User?.Gender);
        UserCountry = CountryValues?.Find(country => country.Value == User?.Country);
        UserVelvivanDiscover =
            VelvivanDiscoverValues?.Find(discover => discover.Id == (int?)User?.VelvivanDiscover);
    }

    private string? FindBirthYear()
    {
        if (User == null) return null;

        // A found Value equals DateOfBirth.Year.ToString(), so the int.Parse in
        // LoadUserInformation always receives a plain number.
        return BirthValues?.Find(year =>
            User.DateOfBirth.HasValue && year.Value == User.DateOfBirth.Value.Year.ToString())?.Value;
    }

    private async Task SaveUserDataAction()
    {
        // Validation runs outside the try, so an invalid field shows its own alert without being
        // logged as an error.
        if (!await ValidateEmailAndFirstName()) return;

        try
        {
            // Email and first name are always sent; the other fields are added only when one is
            // chosen, so unset fields are left out of the update instead of being cleared.
            var userProperties = new Dictionary<string, object>
                { { "first_name", UserFirstName }, { "email", UserEmail } };
            // The stored date of birth comes from ChangeYear, given the current time and the
            // chosen year; the user picks only the year.
            if (UserBirthYear != null)
                userProperties.Add("date_of_birth",
                    Libraries.Services.Timeago.Utils.ChangeYear(DateTime.Now, UserBirthYear));
            // Gender and discovery source are sent as Ids and country as its name, the same keys
            // used to match them when loading.
            if (UserGender?.Value != null) userProperties.Add("gender", UserGender.Id);
            if (UserCountry?.Value != null) userProperties.Add("country", UserCountry.Value);
            if (UserVelvivanDiscover?.Value != null) userProperties.Add("velvivan_discover", UserVelvivanDiscover.Id);
            await _userSource.Updated(userProperties);
            // User is fetched again after the update so it holds the saved values before the page
            // goes back, and the translated message is passed to the previous page.
            User = await _userSource.Get();
            await NavigationService.GoBackAsync(new NavigationParameters
                { { "DisplayMessageInApp", Libraries.i18n.Translate.Text("SnackbarSave") } });
        }
        catch (Exception ex)
        {
            // A failed update or fetch is tracked, logged with its message and answered with a
            // generic alert, and the page stays open.
            Crashes.TrackError(ex);
            LocalEnv.Instance.Log.Error("Error updating user account data: '" + ex.Message + "'");
            await DisplayAlertPopup();
        }
    }

    private async Task<bool> ValidateEmailAndFirstName()
    {
        // The email is checked first, so when both fields are blank only the email alert is shown.
        if (string.IsNullOrEmpty(UserEmail) || string.IsNullOrWhiteSpace(UserEmail))
        {
            await DisplayAlertPopup(Libraries.i18n.Translate.Text("InvalidEmail"));
            return false;
        }

        if (string.IsNullOrEmpty(UserFirstName) || string.IsNullOrWhiteSpace(UserFirstName))
        {
            await DisplayAlertPopup(Libraries.i18n.Translate.Text("InvalidFirstName"));
            return false;
        }

        return true;
    }
}
