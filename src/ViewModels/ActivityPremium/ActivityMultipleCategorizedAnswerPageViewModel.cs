/*
 * Loads one user activity by the "ObjectId" navigation parameter and turns its category-to-option
 * mapping into grouped lists for the page to bind. OnNavigatedTo runs LoadPage through RunSafe,
 * and only on a New navigation. If the id is missing or the activity has no mapping, the page goes
 * back instead. Each category that has options becomes one CategoriesGroup of option names, and
 * the finished set replaces OptionsCategoriesSelected in a single assignment.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.User;
using velvivan.Models.UserActivity;
using Prism.Events;
using Prism.Navigation;
using System.Collections.ObjectModel;
using velvivan.Models.Categories;
using velvivan.Constants.Enums;
using velvivan.Utils;

namespace velvivan.ViewModels.ActivityPremium;

public class ActivityMultipleCategorizedAnswerPageViewModel: ViewModelBase
{
    private readonly IUserActivitySource _userActivitySource;
    private UserActivityModel _userActivity;
    private ObservableCollection<CategoriesGroup> _optionsCategoriesSelected = new ObservableCollection<CategoriesGroup>();

    public UserActivityModel UserActivity
    {
        get => _userActivity;
        set
        {
            if (Equals(_userActivity, value))
                return;

            _userActivity = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<CategoriesGroup> OptionsCategoriesSelected
    {
        get => _optionsCategoriesSelected;
        set
        {
            if (Equals(_optionsCategoriesSelected, value))
                return;

            _optionsCategoriesSelected = value;
            OnPropertyChanged();
        }
    }

    public ActivityMultipleCategorizedAnswerPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
            IPopupService popupService, IUserSource userSource, IUserActivitySource userActivitySource) :
        base(navigationService, eventAggregator, popupService, userSource)
    {
        _userActivitySource = userActivitySource;
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        // Returning to this page with back navigation keeps the groups already built rather than
        // fetching the activity again.
        if (parameters.GetNavigationMode() != NavigationMode.New)
            return;
        await RunSafe(LoadPage(parameters));
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Light);
    }

    private async Task LoadPage(INavigationParameters parameters)
    {
        if (!parameters.ContainsKey("ObjectId"))
        {
            await GoBack();
            return;
        }

        var id = parameters.GetValue<int>("ObjectId");
        UserActivity = await _userActivitySource.Get(id);
        // UserActivity has already been assigned before this check, so it still holds the fetched
        // activity when the page goes back.
        if (UserActivity.OptionsCategoriesAnswerMapping == null)
        {
            await GoBack();
            return;
        }

        var categoriesGroups = new List<CategoriesGroup>();
        foreach (var category in UserActivity.OptionsCategoriesAnswerMapping)
        {
            // Skipping categories with null Options means they add no empty group header to the
            // list.
            if (category.Options == null)
                continue;
            var group = new CategoriesGroup
            {
                Name = category.Name
            };
            foreach (var option in category.Options)
            {
                group.Add(new CategoryOptionModel{Name = option.OptionText});
            }
            categoriesGroups.Add(group);
        }
        // The groups are collected in a plain list first, so the view gets one property change
        // rather than one per added group.
        OptionsCategoriesSelected = new ObservableCollection<CategoriesGroup>(categoriesGroups);
    }
}
