/*
 * Backs a detail page: on a fresh forward navigation it reads an "ObjectId" parameter, loads that
 * item through the injected feel-u source and exposes it, together with the "Url" parameter
 * string, as bindable properties. Appearing switches the app style to light. Back and refresh
 * navigations leave the loaded state as it is.
 */
using velvivan.Constants.Enums;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.FeelU;
using velvivan.Models.User;
using velvivan.Utils;

namespace velvivan.ViewModels.FeelU;

public class FeelUDetailPageViewModel : ViewModelBase
{
    private readonly IFeelUSource _feelUSource;
    
    private FeelUModel _feelU;
    public FeelUModel FeelU
    {
        get => _feelU;
        set
        {
            // The static Equals call tolerates nulls on either side, and skipping unchanged values
            // avoids redundant binding refreshes.
            if (Equals(_feelU, value)) return;
            _feelU = value;
            OnPropertyChanged();
        }
    }

    private string _feelUMessage;
    public string FeelUMessage
    {
        get => _feelUMessage;
        set
        {
            // Ordinal comparison treats a change in letter case as a real change and raises the
            // notification.
            if (string.Equals(_feelUMessage, value, StringComparison.Ordinal)) return;
            _feelUMessage = value;
            OnPropertyChanged();
        }
    }
    
    public FeelUDetailPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
        IPopupService popupService, IUserSource userSource, IFeelUSource feelUSource) : base(navigationService, 
        eventAggregator, popupService, userSource)
    {
        _feelUSource = feelUSource;
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, so the light style is restored when the user returns from
        // another page.
        AppStyleStatusHelper.Change(EventAggregator,AppStyle.Light);
    }
    
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        // Only a New navigation loads data, so returning to this page keeps the FeelU already
        // shown instead of fetching it again.
        switch (parameters.GetNavigationMode())
        {
            case NavigationMode.Back:
                break;
            case NavigationMode.New:
                await RunSafe(LoadPage(parameters));
                break;
            case NavigationMode.Refresh:
                break;
            default:
                break;
        }
    }

    private async Task LoadPage(INavigationParameters parameters)
    {
        // Without an id nothing can be fetched, so the page pops itself rather than staying empty.
        if (!parameters.ContainsKey("ObjectId"))
        {
            await GoBack(pop:true);
            return;
        }
        var id = parameters.GetValue<int>("ObjectId");
        FeelU = await _feelUSource.Detail(id);
        // Assigned only after the detail request has completed, so the message never appears
        // before its item.
        FeelUMessage = parameters.GetValue<string>("Url");
    }
}
