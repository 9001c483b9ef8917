/*
 * Builds one reusable question-page view in code for the register/update-profile flow. Every kind
 * of input (name field, avatar, a four-digit numeric field, and two option lists) starts hidden,
 * and DataTriggers on the bound PageType show only the input whose page type matches. The question
 * label, option lists and help caption bind to the current question item. Name, date of birth,
 * avatar and commands bind through RegisterUpdateProfile's BindingContext instead. Text edits go
 * to TextChangeCommand, and tapped option rows go to OptionSelectedCommand.
 */
using System.Linq;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Controls.Xaml;
using UraniumUI.Material.Controls;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Views.Templates.Avatars;
using velvivan.Views.Templates.Base;
using velvivan.Views.Templates.Selectors;

namespace velvivan.Views.LoginRegister;

public partial class RegisterUpdateProfilePage : ContentPage
{
    /// <summary>
    /// Returns a ScrollView holding every possible input at once, so the same view serves any page
    /// type. Switching PageType only flips visibility through the triggers and never rebuilds the
    /// tree.
    /// </summary>
    private View LoadQuestionPageTemplate()
    {
        var questionLabel = new Label
        {
            Style = (Style)Application.Current?.Resources.FirstOrDefault(q => q.Key == "DisplaySSemiboldCondensed").Value,
            Margin = new Thickness(0, 0, 0, 32)
        };
        questionLabel.SetBinding(Label.TextProperty, new Binding("CustomQuestion", BindingMode.TwoWay));

        var nameField = new TextField
        {
            Style = (Style)Application.Current?.Resources.FirstOrDefault(q => q.Key == "TextFieldView").Value,
            IsVisible = false,
            Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeWord)
        };
        nameField.SetValue(InputField.TitleProperty, Translate("FirstName"));
        // Setting RegisterUpdateProfile as the binding source makes the path resolve against that
        // element's BindingContext rather than the question item. As a result, the entered name is
        // held there independently of the current question.
        nameField.SetBinding(TextField.TextProperty, new Binding("BindingContext.Name", BindingMode.TwoWay, source: RegisterUpdateProfile));
        // Each field gets its own behavior instance from the factory, because an attached behavior
        // belongs to one element.
        nameField.Behaviors.Add(CreateTextChangedBehavior());
        // IsVisible=false in the initializer is the fallback value; the trigger's setter overrides
        // it only while PageType equals Name.
        nameField.Triggers.Add(CreateVisibleTrigger(typeof(TextField), PagesTypeEnum.Name));

        var avatar = new SingleTemplate
        {
            HorizontalOptions = LayoutOptions.Center,
            Size = SingleTemplate.SizeMode.Size120
        };
        avatar.SetBinding(SingleTemplate.AvatarProperty, new Binding("BindingContext.User.UserAvatar", source: RegisterUpdateProfile));

        var editAvatarButton = new ImageButton
        {
            Aspect = Aspect.Center,
            BackgroundColor = (Color)Application.Current?.Resources.FirstOrDefault(q => q.Key == "Gray900").Value,
            CornerRadius = 18,
            HeightRequest = 36,
            HorizontalOptions = LayoutOptions.End,
            Source = ImageSource.FromFile("edit_light.svg"),
            VerticalOptions = LayoutOptions.Start,
            WidthRequest = 36
        };
        // The overlaid button triggers the avatar change; the avatar binding above then shows
        // whatever UserAvatar becomes.
        editAvatarButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.ChangeUserAvatarCommand", source: RegisterUpdateProfile));

        // Neither child sets a row or column, so both share the single cell. The End/Start options
        // pin the button to the top-right corner over the avatar.
        var avatarGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.Center,
            IsVisible = false,
            Children =
            {
                avatar,
                editAvatarButton
            }
        };
        avatarGrid.Triggers.Add(CreateVisibleTrigger(typeof(Grid), PagesTypeEnum.Avatar));

        var dateBirthField = new TextField
        {
            Style = (Style)Application.Current?.Resources.FirstOrDefault(q => q.Key == "TextFieldView").Value,
            IsVisible = false,
            Keyboard = Keyboard.Numeric,
            MaxLength = 4
        };
        dateBirthField.SetValue(InputField.TitleProperty, Translate("DateBirth"));
        dateBirthField.SetBinding(TextField.TextProperty, new Binding("BindingContext.DateBirth", BindingMode.TwoWay, source: RegisterUpdateProfile));
        dateBirthField.Behaviors.Add(CreateTextChangedBehavior());
        dateBirthField.Triggers.Add(CreateVisibleTrigger(typeof(TextField), PagesTypeEnum.DateOfBirth));

        var genderOptions = new StackLayout
        {
            IsVisible = false,
            Spacing = 8,
            VerticalOptions = LayoutOptions.Fill
        };
        // Both option lists bind the same Options path on the question item; only the list whose
        // trigger matches PageType is visible.
        genderOptions.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Options"));
        genderOptions.Triggers.Add(CreateVisibleTrigger(typeof(StackLayout), PagesTypeEnum.Gender));
        // The DataTemplate factory runs once per item, so each row gets fresh bindings.
        BindableLayout.SetItemTemplate(genderOptions, new DataTemplate(() => AddDashboardOption()));

        var relationshipStatusOptions = new StackLayout
        {
            IsVisible = false,
            Spacing = 8,
            VerticalOptions = LayoutOptions.Fill
        };
        relationshipStatusOptions.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Options"));
        relationshipStatusOptions.Triggers.Add(CreateVisibleTrigger(typeof(StackLayout), PagesTypeEnum.RelationshipStatus));
        BindableLayout.SetItemTemplate(relationshipStatusOptions, new DataTemplate(() => AddDashboardOption()));

        var caption = new CaptionTemplate
        {
            Image = "stars.svg",
            Margin = new Thickness(0, 0, 0, 60),
            Type = CaptionTemplate.CaptionTypes.Multiline,
            VerticalOptions = LayoutOptions.Start
        };
        // HelpText comes from the question item, so the caption changes with each page.
        caption.SetBinding(CaptionTemplate.TextProperty, new Binding("HelpText"));

        // Child order fixes the vertical order: the question first, then whichever input is
        // visible, then the caption.
        return new ScrollView
        {
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    questionLabel,
                    nameField,
                    avatarGrid,
                    dateBirthField,
                    genderOptions,
                    relationshipStatusOptions,
                    caption
                }
            }
        };
    }

    private EventToCommandBehavior CreateTextChangedBehavior()
    {
        var behavior = new EventToCommandBehavior { EventName = "TextChanged" };
        behavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("BindingContext.TextChangeCommand", BindingMode.TwoWay, source: RegisterUpdateProfile));
        return behavior;
    }

    /// <summary>
    /// targetType must match the element the trigger is added to. When PageType stops equalling
    /// pageType, the setter is removed and IsVisible returns to its initial false.
    /// </summary>
    private static DataTrigger CreateVisibleTrigger(Type targetType, PagesTypeEnum pageType) =>
        new DataTrigger(targetType)
        {
            Binding = new Binding("PageType"),
            Value = pageType,
            Setters =
            {
                new Setter { Property = VisualElement.IsVisibleProperty, Value = true }
            }
        };

    /// <summary>
    /// One row of the gender or relationship-status options (a GenericModel); tapping it sends the
    /// option to the page view model's OptionSelectedCommand.
    /// </summary>
    private View AddDashboardOption()
    {
        var option = new SimpleAnswerTemplate();
        option.SetBinding(SimpleAnswerTemplate.OptionTextProperty, new Binding("Value"));
        option.SetBinding(SimpleAnswerTemplate.IsSelectedProperty, new Binding("Selected"));
        option.SetBinding(SimpleAnswerTemplate.CommandProperty, new Binding("BindingContext.OptionSelectedCommand", source: RegisterUpdateProfile));
        // The path "." passes the option item itself, so OptionSelectedCommand knows which row was
        // tapped.
        option.SetBinding(SimpleAnswerTemplate.CommandParameterProperty, new Binding("."));
        return option;
    }
}
