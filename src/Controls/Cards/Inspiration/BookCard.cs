/*
 * Shows a book recommendation card as a vertical stack of header, cover image, title, author line
 * and button. The constructor builds one grid and leaves the card hidden. Setting Card runs
 * CardPropertyChanged, which reveals the card only for BookCardModel and fills it from the model,
 * while setting Command passes the command on to the button.
 */
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using velvivan.Constants.Enums;
using i18n = velvivan.Libraries.i18n;
using velvivan.Libraries.Session;
using velvivan.Models.Cards;

namespace velvivan.Controls.Cards.Inspiration;

public class BookCard : CardBase
{
    public BookCard()
    {        
        // Content
        _gridContent = new Grid()
        {
            RowDefinitions =
                [
                    new() { Height = GridLength.Auto },
                    new() { Height = GridLength.Star },
                    new() { Height = GridLength.Auto },
                    new() { Height = GridLength.Auto },
                    new() { Height = GridLength.Auto }
                ],
            RowSpacing = 0,
            VerticalOptions = LayoutOptions.Fill
        };

        // Workflow
        image.Margin = new Thickness(0, 24);
        // Title and subtitle get a horizontal inset of 24, the image gets 24 above and below, and
        // the button gets 20 above and 24 below; with RowSpacing 0, these margins alone separate
        // the rows.
        title.Margin = new Thickness(24, 0);
        subtitle.Margin = new Thickness(24, 0);
        button.Margin = new Thickness(0, 20, 0, 24);

        // Grid configuration
        _gridContent.Add(header, 0, 0);
        // The image sits in the only Star row, so it takes whatever height the Auto rows for
        // header, title, subtitle and button leave.
        _gridContent.Add(image, 0, 1);
        _gridContent.Add(title, 0, 2);
        _gridContent.Add(subtitle, 0, 3);
        _gridContent.Add(button, 0, 4);

        // Configuration
        IsVisible = false;
        // The IsVisible = false above keeps the card hidden until CardPropertyChanged sees a
        // BookCardModel.
        Content = _gridContent;
    }

    #region Attributes: Constructors
    private readonly Grid _gridContent;
    #endregion

    #region Properties
    /// <summary>
    /// Setting an equal model returns without storing; the value binds TwoWay by default.
    /// </summary>
    public CardModel Card
    {
        get => (CardModel)GetValue(CardProperty);
        set
        {
            if (object.Equals(Card, value)) return;
            SetValue(CardProperty, value);
            OnPropertyChanged(nameof(Card));
        }
    }
    public DelegateCommand Command
    {
        get => (DelegateCommand)GetValue(CommandProperty);
        set
        {
            if (object.Equals(Command, value)) return;
            SetValue(CommandProperty, value);
            OnPropertyChanged(nameof(Command));
        }
    }
    #endregion
    
    #region Properties: Bindables
    public static readonly BindableProperty CardProperty =
        BindableProperty.Create(
            propertyName: nameof(Card),
            returnType: typeof(CardModel),
            declaringType: typeof(BookCard),
            coerceValue: null,
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: CardPropertyChanged);

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(
            propertyName: nameof(Command),
            returnType: typeof(DelegateCommand),
            declaringType: typeof(BookCard),
            coerceValue: null,
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: CommandPropertyChanged);
    #endregion

    #region Methods: Bindables
    private static void CardPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Null or non-CardModel values return early, leaving the previous state shown.
        if (bindable is not BookCard card || newValue is not CardModel cardModel)
            return;

        try
        {
            // Any card type but BookCardModel hides the card and leaves its fields unchanged.
            if (cardModel.EnumResourceType != CardResourceTypeEnum.BookCardModel)
            {
                card.IsVisible = false;
                return;
            }
            
            card.IsVisible = true;
            card.header.Title = cardModel.Type?.Title ?? string.Empty;
            card.header.DarkIcon = cardModel.Type?.DarkIcon ?? string.Empty;
            card.header.LightIcon = cardModel.Type?.LightIcon ?? string.Empty;
            card.image.Source = cardModel.Image ?? string.Empty;
            card.title.Text = cardModel.Title;
            card.subtitle.Text = cardModel.AuthorName;
            // The button text is always the translated SeeRecommendation, whatever the model
            // holds.
            card.button.Title = i18n.Translate.Text("SeeRecommendation");
        }
        catch (Exception exception)
        {
            // An exception leaves the fields set so far in place; it is reported to App Center and
            // logged rather than rethrown.
            Crashes.TrackError(exception);
            LocalEnv.Instance.Log.Error($"Error on {nameof(BookCard)}.{nameof(CardPropertyChanged)}: {exception.Message}");
        }
    }
    
    private static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Only a non-null DelegateCommand reaches the button; null keeps the earlier one.
        if (bindable is not BookCard card || newValue is not DelegateCommand command)
            return;

        card.button.Command = command;
    }
    #endregion
}
