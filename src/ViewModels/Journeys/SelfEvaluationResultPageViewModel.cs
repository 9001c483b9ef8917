/*
 * Shows the result of a self-evaluation for a category that arrives as the "Category" navigation
 * parameter. On a new navigation, LoadPage reads that category into the bindable Category
 * property, or goes back when no category is given.
 */
using Prism.Events;
using Prism.Navigation;
using velvivan.Libraries.Services.Dialogs;
using velvivan.Models.Categories;
using velvivan.Models.User;
using velvivan.Utils;

namespace velvivan.ViewModels.Journeys;

public class SelfEvaluationResultPageViewModel : ViewModelBase
{
    private CategoryModel? category;
    
    public CategoryModel? Category { 
        get => category;
        set
        {
            if (Equals(category, value)) return;
            category = value;
            OnPropertyChanged();
        }
    }
    
    public SelfEvaluationResultPageViewModel(
        INavigationService navigationService,
        IEventAggregator eventAggregator,
        IPopupService popupService,
        IUserSource userSource)
        : base(navigationService, eventAggregator, popupService, userSource)
    {
    }
    
    public override void OnAppearing()
    {
        base.OnAppearing();
        // The light app style is applied each time the page appears, not only on first navigation.
        AppStyleStatusHelper.Change(EventAggregator, Constants.Enums.AppStyle.Light);
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        var mode = parameters.GetNavigationMode();
        // The category is read only on a new navigation, so coming back to this page keeps the one
        // already loaded.
        if (mode != NavigationMode.Back && mode == NavigationMode.New)
        {
            await LoadPage(parameters);
        }
    }
    
    private async Task LoadPage(INavigationParameters parameters)
    {
        Category = NavigationUtil.GetValueNavigation<CategoryModel>("Category", parameters);
        
        // A null category leaves the page nothing to show, so it navigates back.
        if (Category == null)
        {
            await GoBack();
        }
    }
}
