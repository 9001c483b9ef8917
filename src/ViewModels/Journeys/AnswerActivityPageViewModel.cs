/*
 * Shows the current user's answer to an activity next to their partner's answer. On first
 * navigation, LoadPage reads optional parameters and fetches the user activity by id through
 * LoadUserActivitiesList. It then resolves the category from that activity, or uses a grey
 * placeholder if there is none. SetOptionSelectedByUsers turns each side's answer into display
 * text through SetOptionSelected. DatingCard is read inside LoadUserActivitiesList, so LoadPage
 * sets it from the parameters before fetching.
 */
using Microsoft.AppCenter.Crashes;
using Prism.Events;
using Prism.Navigation;
using velvivan.Constants.Enums;
using velvivan.Models.Activities;
using velvivan.Models.Categories;
using velvivan.Models.UserActivity;
using velvivan.Utils;

namespace velvivan.ViewModels.Journeys;

public class AnswerActivityPageViewModel : ViewModelBase
{
    private readonly ICategorySource _categorySource;
    private readonly IUserActivitySource _userActivitySource;

    private CategoryModel category;
    private UserActivityModel userActivity;
    private bool datingCard;
    private bool isAnswerCouple;
    /// <summary>
    /// Formatted display text of the partner's answer; the user's own answer goes in
    /// userOptionSelected.
    /// </summary>
    private string coupleOptionSelected;
    private string title;
    private string userOptionSelected;

    public CategoryModel Category
    {
        get => category;
        set
        {
            // A change notification is raised only when the new model is not equal to the stored
            // one.
            if (!Equals(category, value))
            {
                category = value;
                OnPropertyChanged(nameof(Category));
            }
        }
    }

    public UserActivityModel UserActivity
    {
        get => userActivity;
        set
        {
            if (!Equals(userActivity, value))
            {
                userActivity = value;
                OnPropertyChanged(nameof(UserActivity));
            }
        }
    }

    public bool DatingCard
    {
        get => datingCard;
        set
        {
            if (datingCard == value)
            {
                return;
            }

            datingCard = value;
            OnPropertyChanged(nameof(DatingCard));
        }
    }

    public bool IsAnswerCouple
    {
        get => isAnswerCouple;
        set
        {
            if (isAnswerCouple == value)
            {
                return;
            }

            isAnswerCouple = value;
            OnPropertyChanged(nameof(IsAnswerCouple));
        }
    }

    public string CoupleOptionSelected
    {
        get => coupleOptionSelected;
        set
        {
            // Ordinal comparison, so two nulls count as equal and setting null again raises no
            // notification.
            if (string.Equals(coupleOptionSelected, value, StringComparison.Ordinal))
            {
                return;
            }

            coupleOptionSelected = value;
            OnPropertyChanged(nameof(CoupleOptionSelected));
        }
    }

    public string Title
    {
        get => title;
        set
        {
            if (string.Equals(title, value, StringComparison.Ordinal))
            {
                return;
            }

            title = value;
            OnPropertyChanged(nameof(Title));
        }
    }

    public string UserOptionSelected
    {
        get => userOptionSelected;
        set
        {
            if (string.Equals(userOptionSelected, value, StringComparison.Ordinal))
            {
                return;
            }

            userOptionSelected = value;
            OnPropertyChanged(nameof(UserOptionSelected));
        }
    }

    public AnswerActivityPageViewModel(
        INavigationService navigationService,
        IEventAggregator eventAggregator,
        Libraries.Services.Dialogs.IPopupService popupService,
        Models.User.IUserSource userSource,
        ICategorySource categorySource,
        IUserActivitySource userActivitySource)
        : base(navigationService, eventAggregator, popupService, userSource)
    {
        _categorySource = categorySource;
        _userActivitySource = userActivitySource;
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        AppStyleStatusHelper.Change(EventAggregator, AppStyle.Beige);
    }

    /// <summary>
    /// Loads only on NavigationMode.New, so returning to this page from a page above it keeps the
    /// state already shown.
    /// </summary>
    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        var navigationMode = parameters.GetNavigationMode();
        if (navigationMode == NavigationMode.New)
        {
            await RunSafe(LoadPage(parameters));
        }
    }

    private async Task LoadPage(INavigationParameters parameters)
    {
        if (parameters.ContainsKey("Category"))
        {
            Category = parameters.GetValue<CategoryModel>("Category");
        }

        if (parameters.ContainsKey("Dating"))
        {
            DatingCard = parameters.GetValue<bool>("Dating");
        }

        if (parameters.ContainsKey("IsAnswerCouple"))
        {
            IsAnswerCouple = parameters.GetValue<bool>("IsAnswerCouple");
            // A couple flag in the parameters clears any earlier Title; it is set again from the
            // category at the end.
            Title = string.Empty;
        }

        // A passed UserActivity wins over ObjectId, and only its Id is used, so the model is
        // fetched again rather than shown as passed.
        if (parameters.ContainsKey("UserActivity"))
        {
            var userActivityModel = parameters.GetValue<UserActivityModel>("UserActivity");
            await LoadUserActivitiesList(userActivityModel.Id);
        }
        else if (parameters.ContainsKey("ObjectId"))
        {
            var objectId = parameters.GetValue<int>("ObjectId");
            await LoadUserActivitiesList(objectId);
        }

        // A category found on the fetched activity replaces any Category passed in the parameters.
        if (UserActivity?.Activity?.Category != null)
        {
            Category = await _categorySource.GetCategory(UserActivity.Activity.Category.Value);
        }

        if (Category == null)
        {
            // Placeholder with only a neutral colour, so Category is never null past this point.
            Category = new CategoryModel { PrimaryColor = "#A3A3A3" };
        }

        Title = Category?.Name;
    }

    private async Task LoadUserActivitiesList(int id)
    {
        // With no user, the error is reported and the page navigates back, leaving UserActivity
        // and both answers unset.
        if (User == null)
        {
            Crashes.TrackError(new Exception("User is null in AnswerActivityPageViewModel"));
            await GoBack(false, true);
            return;
        }

        UserActivity = await _userActivitySource.Get(id, User);

        if (DatingCard)
        {
            Title = UserActivity.Activity?.Topic?.Name;
        }

        // Runs after UserActivity is assigned, because it reads the fetched activity and the
        // partner's activity hanging off it.
        SetOptionSelectedByUsers();
    }

    private void SetOptionSelectedByUsers()
    {
        if (UserActivity == null || User == null)
        {
            return;
        }

        var userOptions = UserActivity.Activity?.Options;
        var userSetOption = SetOptionSelected(userOptions, UserActivity.Answer);

        // For select-and-match activities the partner's answer ids are looked up in the user's own
        // option list; otherwise the partner's activity options are used.
        var coupleOptions = UserActivity.Activity?.EnumResourceType == TopicEnum.ActivitySelectAndMatchRelationship
            ? userOptions
            : UserActivity.CoupleUserActivity?.Activity?.Options;

        var coupleSetOption = SetOptionSelected(coupleOptions, UserActivity.CoupleUserActivity?.Answer);

        if (userSetOption != null)
        {
            // The option text is a format string: {0} becomes the partner's name in the user's
            // answer and the user's first name in the partner's answer.
            UserOptionSelected = string.Format(userSetOption, User.CoupleName);
        }

        if (coupleSetOption != null)
        {
            CoupleOptionSelected = string.Format(coupleSetOption, User.FirstName);
        }
    }

    /// <summary>
    /// Checks the answer in this order: the multi-select list, then the custom text, then the
    /// single SelectedOption. It returns null if either input is null.
    /// </summary>
    private static string SetOptionSelected(List<OptionsModel> options, AnswerModel answer)
    {
        if (options == null || answer == null)
        {
            return null;
        }

        if (answer.SelectedOptions != null)
        {
            var result = "";
            var i = 0;
            foreach (var ans in answer.SelectedOptions)
            {
                // An id with no matching option still adds a bullet, with empty text after it.
                var answerOptions = options.Find(x => x.Id == ans);
                // Every bullet except the last is followed by a line break. For example,
                // SelectedOptions [3, 7] with texts "A" and "B" gives "• A\n• B". An empty list
                // gives "".
                var newLine = i == answer.SelectedOptions.Count - 1 ? string.Empty : "\n";
                result += $"• {answerOptions?.OptionText}" + newLine;
                i++;
            }

            return result;
        }

        if (answer.CustomOption != null)
        {
            return answer.CustomOption;
        }

        // Returns null when no option has the selected id, so the caller leaves the display text
        // unchanged.
        var answerOption = options.Find(x => x.Id == answer.SelectedOption);
        return answerOption?.OptionText;
    }
}
