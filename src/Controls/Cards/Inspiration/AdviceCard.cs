/*
 * Shows an advice-style card: a photo dimmed over a dark background, with a header, a large title
 * and one button laid over it. The constructor builds the layered grids once and leaves the card
 * hidden, and the two bindable properties drive everything after that. Setting Card runs
 * CardPropertyChanged, which shows the card only for advice or Noa card types and copies the
 * header, image, title and button text from the model. Setting Command runs
 * CommandPropertyChanged, which hands the command to the button.
 */
namespace velvivan.Controls.Cards.Inspiration;

using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Microsoft.Maui.Controls;
using velvivan.Constants.Enums;
using i18n = velvivan.Libraries.i18n;
using Button = velvivan.Views.Templates.Buttons.DefaultTemplate;
using velvivan.Libraries.Session;
using velvivan.Models.Cards;
using velvivan.Utils;
using velvivan.Views.Templates.Base;

/// <summary>
/// Represents a customizable advice card that extends the base card functionality.
/// </summary>
public class AdviceCard : CardBase
{
    public AdviceCard()
    {
        // Base
        _gridBase = new()
        {
            BackgroundColor = ResourcesUtils.GetColorByKey("BaseDark")
        };

        // Content
        _gridContent = new Grid()
        {
            Margin = 24,
            RowDefinitions =
                [
                    new() { Height = GridLength.Auto },
                    new() { Height = GridLength.Star },
                    new() { Height = GridLength.Auto }
                ],
            RowSpacing = 24,
            VerticalOptions = LayoutOptions.Fill
        };

        // Workflow
        image.Aspect = Aspect.AspectFill;
        // At 0.7 opacity the BaseDark background of _gridBase shows through the photo, darkening
        // it behind the light title text.
        image.Opacity = 0.7;
        header.Theme = CardHeaderTemplate.ThemeMode.Dark;
        header.Margin = 0;
        title.Margin = new Thickness(8, 0);
        title.HorizontalTextAlignment = TextAlignment.Start;
        title.VerticalTextAlignment = TextAlignment.Start;
        title.Style = ResourcesUtils.GetStyleByKey("DisplayMSemiboldCondensed");
        title.TextColor = ResourcesUtils.GetColorByKey("BaseLight");
        button.Theme = Button.ThemeMode.Light;
        button.HorizontalOptions = LayoutOptions.Start;
        #region Grid configuration
        // Grid.Add takes (view, column, row): header, title and button stack in rows 0 to 2, and
        // the Star row gives the title all the height the two Auto rows leave.
        _gridContent.Add(header, 0, 0);
        _gridContent.Add(title, 0, 1);
        _gridContent.Add(button, 0, 2);
        // Image and content share cell 0,0 and the later child draws on top, so this order keeps
        // the text above the photo.
        _gridBase.Add(image, 0, 0);
        _gridBase.Add(_gridContent, 0, 0);
        #endregion

        // Configuration
        IsVisible = false;
        // With IsVisible = false above, the card stays hidden until CardPropertyChanged accepts a
        // model.
        Content = _gridBase;
    }
    #region Attributes: Constructors
    private readonly Grid _gridBase;
    private readonly Grid _gridContent;
    #endregion

    #region Properties
    /// <summary>
    /// Skips the store when the new model equals the current one; the property binds TwoWay by
    /// default.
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
            declaringType: typeof(AdviceCard),
            coerceValue: null,
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: CardPropertyChanged);

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(
            propertyName: nameof(Command),
            returnType: typeof(DelegateCommand),
            declaringType: typeof(AdviceCard),
            coerceValue: null,
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: CommandPropertyChanged);
    #endregion

    #region Methods: Bindables
    private static void CardPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Only a non-null CardModel is handled; null or another type returns early and leaves the
        // previous content and visibility as they were.
        if (bindable is not AdviceCard card || newValue is not CardModel cardModel)
            return;

        try
        {
            bool isAdviceCard = cardModel.EnumResourceType == CardResourceTypeEnum.AdviceCardModel;
            bool isNoaCard = cardModel.EnumResourceType == CardResourceTypeEnum.NoaCardModel;
            // Any type other than AdviceCardModel or NoaCardModel hides the card and leaves its
            // fields unchanged.
            if (!(isAdviceCard || isNoaCard))
            {
                card.IsVisible = false;
                return;
            }

            card.IsVisible = true;
            card.header.Title = cardModel.Type?.Title ?? string.Empty;
            card.header.DarkIcon = cardModel.Type?.DarkIcon ?? string.Empty;
            card.header.LightIcon = cardModel.Type?.LightIcon ?? string.Empty;
            card.image.Source = cardModel.Image ?? string.Empty;
            card.title.Text = cardModel.Title ?? string.Empty;
            // Advice cards always use the translated SeeAdvices text; a Noa card uses its
            // ButtonNavigate text, and falls back to the translated GoTo text only when that is
            // null.
            card.button.Title = isAdviceCard
                ? i18n.Translate.Text("SeeAdvices")
                : cardModel.ButtonNavigate ?? i18n.Translate.Text("GoTo");
        }
        catch (Exception exception)
        {
            // Fields assigned before an exception keep their new values; the error is reported to
            // App Center and written to the session log rather than rethrown.
            Crashes.TrackError(exception);
            LocalEnv.Instance.Log.Error($"Error on {nameof(AdviceCard)}.{nameof(CardPropertyChanged)}: {exception.Message}");
        }
    }

    private static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null command is ignored, so the button keeps whatever command it had.
        if (bindable is not AdviceCard card || newValue is not DelegateCommand command)
            return;

        card.button.Command = command;
    }
    #endregion
}
