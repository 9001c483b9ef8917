/*
 * Builds the page in code: a progress top bar, a non-swipeable carousel of question pages
 * following the view model's Position, and back and continue buttons bound to its commands.
 */
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using velvivan.Libraries.i18n;
using velvivan.ViewModels.LoginRegister;
using velvivan.Views.Templates.Buttons;
using velvivan.Views.Templates.Navigation;

namespace velvivan.Views.LoginRegister;

public partial class RegisterUpdateProfilePage : ContentPage
{
    public RegisterUpdateProfilePage(RegisterUpdateProfilePageViewModel viewModel)
    {
        BindingContext = viewModel;
        InitializeComponent();
    }

    /// <summary>
    /// The page under the name it registers, as the source of the bindings that reach the page
    /// view model from inside the carousel items.
    /// </summary>
    private RegisterUpdateProfilePage RegisterUpdateProfile => this;

    /// <summary>
    /// Registers the page as RegisterUpdateProfile, reusing any existing name scope or attaching a
    /// new one.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
        NameScope.SetNameScope(this, nameScope);
        nameScope.RegisterName("RegisterUpdateProfile", this);
        if (StyleId == null)
        {
            StyleId = "RegisterUpdateProfile";
        }

        SetValue(BackgroundColorProperty, Application.Current.Resources["BaseLight"]);
        NavigationPage.SetHasNavigationBar(this, false);

        var grid = new Grid
        {
            Margin = new Thickness(24, 0, 24, 24),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 12,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };

        var topBar = new TopBarTemplate();
        Grid.SetColumnSpan(topBar, 2);
        topBar.SetBinding(TopBarTemplate.ProgressProperty, "Progress");
        topBar.SetBinding(TopBarTemplate.ProgressBarColorProperty, "ProgressColor");
        topBar.SetValue(TopBarTemplate.ShowProgressBarProperty, true);
        grid.Children.Add(topBar);

        var carousel = new CarouselView();
        Grid.SetRow(carousel, 1);
        Grid.SetColumnSpan(carousel, 2);
        carousel.Margin = new Thickness(0, 24, 0, 0);
        carousel.IsSwipeEnabled = false;
        carousel.SetBinding(ItemsView.ItemsSourceProperty, "ConfigurationPages");
        carousel.Loop = false;
        carousel.SetBinding(CarouselView.PositionProperty, "Position");
        carousel.SetBinding(CarouselView.PositionChangedCommandProperty, "PositionChangedCommand");
        carousel.VerticalOptions = LayoutOptions.FillAndExpand;
        carousel.ItemTemplate = new DataTemplate(LoadQuestionPageTemplate);
        grid.Children.Add(carousel);

        var backButton = new CircularButton();
        Grid.SetRow(backButton, 2);
        backButton.SetBinding(CircularButton.CommandProperty, "BackPageCommand");
        backButton.SetValue(CircularButton.IconTextProperty, "chevron_left.svg");
        backButton.SetValue(CircularButton.IsBorderProperty, true);
        backButton.VerticalOptions = LayoutOptions.End;
        var firstPageTrigger = new DataTrigger(typeof(CircularButton))
        {
            Binding = new Binding("Position"),
            Value = "0"
        };
        firstPageTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
        backButton.Triggers.Add(firstPageTrigger);
        grid.Children.Add(backButton);

        var continueButton = new DefaultTemplate();
        continueButton.SetValue(DefaultTemplate.TitleProperty, Translate("Continue"));
        Grid.SetRow(continueButton, 2);
        Grid.SetColumn(continueButton, 1);
        continueButton.SetBinding(DefaultTemplate.CommandProperty, "NextPageCommand");
        continueButton.SetBinding(DefaultTemplate.IsDisabledProperty, new Binding(
            "IsAnswerQuestion",
            BindingMode.OneWay,
            (IValueConverter)Application.Current.Resources["InvertedBoolConverter"]));
        continueButton.SetValue(DefaultTemplate.ThemeProperty, DefaultTemplate.ThemeMode.Dark);
        continueButton.VerticalOptions = LayoutOptions.End;
        var finishTrigger = new DataTrigger(typeof(DefaultTemplate))
        {
            Binding = new Binding("IsFinish"),
            Value = "True"
        };
        finishTrigger.Setters.Add(new Setter { Property = DefaultTemplate.TitleProperty, Value = Translate("DoneExclamation") });
        continueButton.Triggers.Add(finishTrigger);
        grid.Children.Add(continueButton);

        Content = grid;
    }

    /// <summary>
    /// Gets a translated string from TranslateExtension, passing no service provider.
    /// </summary>
    private static object Translate(string key) =>
        ((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
}
