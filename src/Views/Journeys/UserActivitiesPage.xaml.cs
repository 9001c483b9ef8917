using System.ComponentModel;
using velvivan.ViewModels.Journeys;

namespace velvivan.Views.Journeys;

public partial class UserActivitiesPage : ContentPage
{
    private UserActivitiesPageViewModel _viewModel;

    public UserActivitiesPage()
    {
        // Builds the XAML; the options reach their command through the UserActivities name.
        InitializeComponent();
    }

    /// <summary>
    /// Follows the view model so that IsFocusAnswerEntry can move the focus to the answer entry.
    /// </summary>
    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        if (_viewModel != null)
            _viewModel.PropertyChanged -= ViewModelPropertyChanged;
        _viewModel = BindingContext as UserActivitiesPageViewModel;
        if (_viewModel != null)
            _viewModel.PropertyChanged += ViewModelPropertyChanged;
    }

    private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(UserActivitiesPageViewModel.IsFocusAnswerEntry) && _viewModel.IsFocusAnswerEntry)
            AnswerEntry.Focus();
    }

    /// <summary>
    /// Each edit goes to TextChangeCommand, which decides whether the answer can be sent.
    /// </summary>
    private void OnAnswerTextChanged(object sender, TextChangedEventArgs e)
    {
        _viewModel?.TextChangeCommand?.Execute(e.NewTextValue);
    }
}
