/*
 * Renders a dating-type card as a background image under a content grid with a header row (topic
 * header plus user and partner avatars), a title row and a bottom row holding either a
 * play/results button or a dialog panel. Assigning Card drives everything: the change handler
 * hides the control unless the card is a dating card, fills in the background, header and title,
 * then builds the base layout or the dialog layout depending on ShowDialogToComplete. Assigning
 * Command wires one DelegateCommand to both the inherited button and the dialog's tap recognizer,
 * and each receives the card as parameter. The dialog layout reads User for the partner's name and
 * avatars, so User must hold a value before Card is assigned. The button is detached from whatever
 * layout holds it and re-parented on every rebuild.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using UraniumUI.Material.Controls;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Session;
using velvivan.Models.Cards;
using velvivan.Models.User;
using velvivan.Resources.Fonts;
using velvivan.Views.Templates.Avatars;

namespace velvivan.Controls.Cards.Dating;

public class Cards : CardBase
{
    /// <summary>
    /// Each new non-null Card rebuilds the whole view through CardPropertyChanged; the handler
    /// ignores null, so the previous content stays.
    /// </summary>
    public static readonly BindableProperty CardProperty = BindableProperty.Create(nameof(Card), typeof(CardModel), typeof(Cards), null, BindingMode.TwoWay, propertyChanged: CardPropertyChanged);
    /// <summary>
    /// No change callback is registered, so replacing User alone does not refresh the view; it is
    /// only read while a Card change is handled.
    /// </summary>
    public static readonly BindableProperty UserProperty = BindableProperty.Create(nameof(User), typeof(UserModel), typeof(Cards), null, BindingMode.TwoWay);
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(Prism.Commands.DelegateCommand<CardModel>), typeof(Cards), null, BindingMode.TwoWay, propertyChanged: CommandPropertyChanged);

    /// <summary>
    /// One recognizer is shared across rebuilds and attached to the dialog border only while the
    /// user's own answer is missing.
    /// </summary>
    private readonly TapGestureRecognizer _tapDialogFrame;
    private readonly Grid _gridBase;
    private readonly Grid _gridContent;
    private readonly Grid _gridHeader;
    private readonly UserAndPartnerTemplate _userAndPartner;
    /// <summary>
    /// Created once; its content grid is replaced and it is re-inserted into row 2 on every dialog
    /// rebuild.
    /// </summary>
    private readonly Border _dialogView;

    public Cards()
    {
        _tapDialogFrame = new TapGestureRecognizer();

        _gridBase = new Grid
        {
            VerticalOptions = LayoutOptions.Fill
        };

        // Row 0 holds the header, row 1 the stretching title, and row 2 the button or the dialog
        // panel.
        _gridContent = new Grid
        {
            RowDefinitions = {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = GridLength.Auto }
            },
            RowSpacing = 16,
            Margin = 0
        };

        // The topic header stretches in column 0, and the avatars take only their natural width in
        // column 1.
        _gridHeader = new Grid
        {
            ColumnDefinitions = {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            },
            Margin = new Thickness(24, 24, 24, 0),
            VerticalOptions = LayoutOptions.Start
        };

        _userAndPartner = new UserAndPartnerTemplate
        {
            VerticalOptions = LayoutOptions.Center,
        };

        _dialogView = new Border
        {
            BackgroundColor = Utils.ResourcesUtils.GetColorByKey("BaseLight"),
            Padding = 0,          
            StrokeShape = new RoundRectangle { CornerRadius = 32 },
            IsVisible = false
        };

        // The image fills the card at 0.8 opacity, so the background color set on _gridBase shows
        // through it.
        image.Aspect = Aspect.AspectFill;
        image.Opacity = 0.8;

        header.Margin = 0;

        title.Margin = new Thickness(24, 0);
        title.Style = Utils.ResourcesUtils.GetStyleByKey("DisplayMSemiboldCondensed");

        _gridHeader.Add(header, 0);
        _gridHeader.Add(_userAndPartner, 1);

        _gridContent.Add(_gridHeader);
        // The title goes in column 0, row 1.
        _gridContent.Add(title, 0, 1);

        // Both children share the single cell of _gridBase; the image is added first, so the
        // content draws on top of it.
        _gridBase.Add(image);
        _gridBase.Add(_gridContent);

        // Stays hidden until a dating card is assigned.
        IsVisible = false;
        Content = _gridBase;
    }

    public CardModel Card
    {
        get => (CardModel)GetValue(CardProperty);
        set
        {
            if (Equals(Card, value))
                return;

            SetValue(CardProperty, value);
            OnPropertyChanged();
        }
    }

    public UserModel User
    {
        get => (UserModel)GetValue(UserProperty);
        set
        {
            if (Equals(User, value))
                return;

            SetValue(UserProperty, value);
            OnPropertyChanged();
        }
    }

    public Prism.Commands.DelegateCommand<CardModel> Command
    {
        get => (Prism.Commands.DelegateCommand<CardModel>)GetValue(CommandProperty);
        set
        {
            if (Equals(Command, value))
                return;

            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }

    private static void CardPropertyChanged(BindableObject bindable, Object oldValue, Object newValue)
    {
        // A null or non-CardModel value returns early without touching visibility or content.
        if (bindable is not Cards control || newValue is not CardModel card)
            return;

        try
        {
            // Cards of any other resource type hide the whole control.
            if (card.EnumResourceType != CardResourceTypeEnum.DatingCardModel)
            {
                control.IsVisible = false;
                return;
            }

            control.IsVisible = true;
            // Falls back to the BaseLight resource color when Background or its Color is null;
            // otherwise the string is parsed with Color.FromArgb.
            control._gridBase.BackgroundColor = card.Background?.Color is null ? Utils.ResourcesUtils.GetColorByKey("BaseLight") : Color.FromArgb(card.Background.Color);
            control.image.Source = card.Background?.Image;

            var topicName = card.Topic?.Name;

            control.header.Title = topicName ?? string.Empty;
            control.header.DarkIcon = card.Type?.DarkIcon ?? string.Empty;
            control.header.LightIcon = card.Type?.LightIcon ?? string.Empty;

            control.button.CommandParameter = card;
            control._tapDialogFrame.CommandParameter = card;

            // control.Card already equals card here, because the handler runs after the value is
            // stored; ShowQuestion false shows the topic name, and any other value shows the
            // activity question, with empty text when either is missing.
            control.title.Text = (control.Card.ShowQuestion == false ? topicName : control.Card.UserActivity?.Activity?.Question) ?? string.Empty;

            if (card.ShowDialogToComplete)
                DisplayDialogCard(control, card);
            else
                DisplayBaseCard(control, card);
        }
        catch (Exception ex)
        {
            // Any exception is reported to App Center and logged; the control keeps whatever was
            // already updated.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            LocalEnv.Instance.Log.Error($"Error in Dating.Cards: {ex.Message}");
        }
    }

    private static void CommandPropertyChanged(BindableObject bindable, Object oldValue, Object newValue)
    {
        // A null command is ignored, so the previously wired command stays on the button and the
        // recognizer.
        if (bindable is not Cards control || newValue is not Prism.Commands.DelegateCommand<CardModel> command)
            return;

        control.button.Command = command;
        control._tapDialogFrame.Command = command;
    }

    private static void DisplayBaseCard(Cards control, CardModel card)
    {
        control.button.IsVisible = true;
        control._dialogView.IsVisible = false;
        control.button.Margin = new Thickness(24.0, 12.0, 24.0, 24.0);
        (control.button.Parent as Layout)?.Remove(control.button);
        // Takes out a dialog panel left by an earlier dialog card so row 2 holds only the button.
        control._gridContent.Remove(control._dialogView);
        control._gridContent.Add(control.button, 0, 2);
        // For example, an answered activity shows "ShowResults"; an unanswered or missing activity
        // shows "Play".
        control.button.Title = card.UserActivity?.IsAnswered == true ? Libraries.i18n.Translate.Text("ShowResults") : Libraries.i18n.Translate.Text("Play");
    }

    private static void DisplayDialogCard(Cards control, CardModel card)
    {
        control.button.IsVisible = false;
        control._dialogView.IsVisible = true;

        // Clearing first keeps the shared recognizer from being added twice and leaves answered
        // cards without tap handling.
        control._dialogView.GestureRecognizers.Clear();

        // Rows: 0 headline, 1 subtitle or button, 2 answer field, 3 caption.
        var grid = new Grid
        {
            Margin = 24.0,
            RowDefinitions = { 
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto }
            },
            RowSpacing = 6,
            VerticalOptions = LayoutOptions.End
        };

        // Only an explicit false takes this branch; a missing UserActivity or a null IsAnswered
        // falls through to the else branch.
        if (card.UserActivity?.IsAnswered == false)
        {
            control._dialogView.GestureRecognizers.Add(control._tapDialogFrame);

            // Disabled and read-only, so it cannot take input; tapping the surrounding border runs
            // the command instead.
            var textField = new TextField
            {
                Margin = new Thickness(0, 8),
                IsEnabled = false,      
                IsReadOnly = true, 
                Style = Utils.ResourcesUtils.GetStyleByKey("TextFieldView"),
                Title = Libraries.i18n.Translate.Text("EnterYourAnswer")
            };

            grid.Add(textField, 0, 2);

            // When the partner has answered, two labels fill rows 0 and 1; otherwise a single
            // caption goes in row 3.
            if (card.CoupleUserActivity?.IsAnswered == true)
            {
                var label1 = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = Utils.ResourcesUtils.GetStyleByKey("DisplayMMedium"),
                    Text = string.Format(Translate.Text("HasAlreadyAnswered"), control.User.CoupleName)
                };

                grid.Add(label1, 0, 0);

                var label2 = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = Utils.ResourcesUtils.GetStyleByKey("DisplayMRegular"),
                    Text = Translate.Text("ReplySeeAnswer")
                };

                grid.Add(label2, 0, 1);
            }
            else
            {
                var caption = new Views.Templates.Base.CaptionTemplate
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Image = "eye.svg",
                    Text = Libraries.i18n.Translate.Text("YourPartnerSeeYourResponse"),
                    Type = Views.Templates.Base.CaptionTemplate.CaptionTypes.Indication
                };

                grid.Add(caption, 0, 3);
            }
        }
        else
        {
            // Reached when the user has answered or the answer state is unknown; the button moves
            // into the dialog panel.
            var isAnswered = card.CoupleUserActivity?.IsAnswered == true;

            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = Utils.ResourcesUtils.GetStyleByKey("DisplayMMedium"),
                Text = string.Format(Translate.Text(isAnswered ? "HasAlreadyAnswered" : "CanNotWait"), control.User.CoupleName)
            };

            grid.Add(label, 0, 0);

            // Shown again after being hidden at the top of this method, now inside the dialog
            // grid.
            control.button.IsVisible = true;
            // For example, if the partner has not answered, the title is the "NotifyTo" text
            // formatted with CoupleName; otherwise it is "ShowResults".
            control.button.Title = !isAnswered ? string.Format(Translate.Text("NotifyTo"), control.User.CoupleName) : Libraries.i18n.Translate.Text("ShowResults");
            (control.button.Parent as Layout)?.Remove(control.button);
            grid.Add(control.button, 0, 1);
        }

        // Avatars and answer markers are refreshed only on the dialog path, never in
        // DisplayBaseCard.
        control._userAndPartner.CoupleAvatar = control.User.CoupleImage ?? string.Empty;
        control._userAndPartner.IsAnsweredCouple = card.CoupleUserActivity?.IsAnswered == true;
        control._userAndPartner.IsAnsweredUser = card.UserActivity?.IsAnswered == true;
        control._userAndPartner.UserAvatar = control.User.UserAvatar ?? string.Empty;

        control._dialogView.Content = grid;
        // Removing before adding keeps the panel from being inserted twice into row 2 when
        // consecutive cards both use the dialog.
        control._gridContent.Remove(control._dialogView);
        control._gridContent.Add(control._dialogView, 0, 2);

    }
}
