/*
 * Builds a fixed two-column header once in the constructor and keeps it in step with four bindable
 * properties. Every property change runs the same static Update, which rereads all four values
 * rather than only the changed one, so the order in which bindings arrive does not matter.
 */
using velvivan.Utils;

namespace velvivan.Controls.Cards;

/// <summary>
/// Header row of a feed card: the card type's icon followed by its title. Theme names the card's
/// background: Dark shows DarkIcon and a BaseLight title, Light shows LightIcon and a BaseDark title.
/// </summary>
public class CardHeaderTemplate : ContentView
{
    public enum ThemeMode
    {
        Light,
        Dark
    }

    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(CardHeaderTemplate), propertyChanged: Update);

    public static readonly BindableProperty DarkIconProperty =
        BindableProperty.Create(nameof(DarkIcon), typeof(string), typeof(CardHeaderTemplate), propertyChanged: Update);

    public static readonly BindableProperty LightIconProperty =
        BindableProperty.Create(nameof(LightIcon), typeof(string), typeof(CardHeaderTemplate), propertyChanged: Update);

    /// <summary>
    /// Theme defaults to Light, so until it is set the header shows LightIcon with a BaseDark
    /// title.
    /// </summary>
    public static readonly BindableProperty ThemeProperty =
        BindableProperty.Create(nameof(Theme), typeof(ThemeMode), typeof(CardHeaderTemplate), ThemeMode.Light, propertyChanged: Update);

    private readonly Image _icon;
    private readonly Label _title;

    public CardHeaderTemplate()
    {
        _icon = new Image
        {
            HeightRequest = 24,
            WidthRequest = 24,
            VerticalOptions = LayoutOptions.Center
        };

        _title = new Label
        {
            Style = ResourcesUtils.GetStyleByKey("DisplaySMedium"),
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1,
            VerticalTextAlignment = TextAlignment.Center
        };

        // The icon column sizes to the 24 dp image and the title takes all remaining width, which
        // is where the one-line TailTruncation cuts a long title.
        var grid = new Grid
        {
            ColumnDefinitions =
            [
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star }
            ],
            ColumnSpacing = 8
        };
        grid.Add(_icon, 0, 0);
        grid.Add(_title, 1, 0);
        Content = grid;

        // Property callbacks fire only on a change, so this call applies the defaults; without it
        // a header whose properties are never set would show no BaseDark colour on its title.
        Update(this, null, null);
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string DarkIcon
    {
        get => (string)GetValue(DarkIconProperty);
        set => SetValue(DarkIconProperty, value);
    }

    public string LightIcon
    {
        get => (string)GetValue(LightIconProperty);
        set => SetValue(LightIconProperty, value);
    }

    public ThemeMode Theme
    {
        get => (ThemeMode)GetValue(ThemeProperty);
        set => SetValue(ThemeProperty, value);
    }

    /// <summary>
    /// The old and new values are ignored: setting Theme to Dark, for example, swaps the icon to
    /// DarkIcon and the title colour to BaseLight in one pass, while Title is simply applied again.
    /// </summary>
    private static void Update(BindableObject bindable, object oldValue, object newValue)
    {
        var header = (CardHeaderTemplate)bindable;
        var dark = header.Theme == ThemeMode.Dark;

        header._icon.Source = dark ? header.DarkIcon : header.LightIcon;
        header._title.Text = header.Title;
        // A colour set here on the label takes precedence over any text colour the DisplaySMedium
        // style gives.
        header._title.TextColor = ResourcesUtils.GetColorByKey(dark ? "BaseLight" : "BaseDark");
    }
}
