/*
 * Shows a title and an image inside a tappable container, driven by five bindable properties whose
 * change callbacks copy each new value onto the child elements TitleView, ImageView and
 * ButtonBase. Title, Source, Command and CommandParameter are passed straight through, while Theme
 * switches the colours and stroke between a dark look and the look defined in XAML. The first
 * switch to Dark saves the XAML look in instance fields so that a later switch to Light can put it
 * back. Dispose clears the bound Command.
 */
using System.Windows.Input;

namespace velvivan.Views.Templates.Buttons;

public partial class TextAndImageButtonTemplate : ContentView, IDisposable
{
  public enum ThemeMode
  {
    Light = 0,
    Dark = 1
  }

  /// <summary>
  /// Light is the default, so a view that never sets Theme keeps its XAML colours and
  /// OnThemeChanged has nothing to undo.
  /// </summary>
  public static readonly BindableProperty ThemeProperty = BindableProperty.Create(nameof(Theme), typeof(TextAndImageButtonTemplate.ThemeMode), typeof(TextAndImageButtonTemplate), defaultValue: TextAndImageButtonTemplate.ThemeMode.Light, defaultBindingMode: BindingMode.OneWay, propertyChanged: new BindableProperty.BindingPropertyChangedDelegate(OnThemeChanged));
  public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof (Title), typeof (string), typeof (TextAndImageButtonTemplate), propertyChanged: new BindableProperty.BindingPropertyChangedDelegate(OnTitleChanged));
  public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof (Source), typeof (string), typeof (TextAndImageButtonTemplate), propertyChanged: new BindableProperty.BindingPropertyChangedDelegate(OnSourceChanged));
  public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof (Command), typeof (ICommand), typeof (TextAndImageButtonTemplate), propertyChanged: new BindableProperty.BindingPropertyChangedDelegate(OnCommandChanged));
  public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof (CommandParameter), typeof (object), typeof (TextAndImageButtonTemplate), propertyChanged: new BindableProperty.BindingPropertyChangedDelegate(OnCommandParameterChanged));

  public TextAndImageButtonTemplate.ThemeMode Theme
  {
    get => (TextAndImageButtonTemplate.ThemeMode) this.GetValue(TextAndImageButtonTemplate.ThemeProperty);
    set
    {
      // Comparing first skips SetValue and the extra PropertyChanged call when the value is
      // unchanged; Title and Source compare with ordinal string equality, and Command and
      // CommandParameter use object.Equals.
      if (this.Theme == value)
        return;
      this.SetValue(TextAndImageButtonTemplate.ThemeProperty, value);
      this.OnPropertyChanged(nameof (Theme));
    }
  }

  public string Title
  {
    get => (string) this.GetValue(TextAndImageButtonTemplate.TitleProperty);
    set
    {
      if (string.Equals(this.Title, value, StringComparison.Ordinal))
        return;
      this.SetValue(TextAndImageButtonTemplate.TitleProperty, value);
      this.OnPropertyChanged(nameof (Title));
    }
  }

  public string Source
  {
    get => (string) this.GetValue(TextAndImageButtonTemplate.SourceProperty);
    set
    {
      if (string.Equals(this.Source, value, StringComparison.Ordinal))
        return;
      this.SetValue(TextAndImageButtonTemplate.SourceProperty, value);
      this.OnPropertyChanged(nameof (Source));
    }
  }

  public ICommand Command
  {
    get => (ICommand) this.GetValue(TextAndImageButtonTemplate.CommandProperty);
    set
    {
      if (object.Equals(this.Command, value))
        return;
      this.SetValue(TextAndImageButtonTemplate.CommandProperty, value);
      this.OnPropertyChanged(nameof (Command));
    }
  }

  public object CommandParameter
  {
    get => this.GetValue(TextAndImageButtonTemplate.CommandParameterProperty);
    set
    {
      if (object.Equals(this.CommandParameter, value))
        return;
      this.SetValue(TextAndImageButtonTemplate.CommandParameterProperty, value);
      this.OnPropertyChanged(nameof (CommandParameter));
    }
  }

  public TextAndImageButtonTemplate() => this.InitializeComponent();

  /// <summary>
  /// Snapshot of the Light look; the three fields below hold meaningful values only once this flag
  /// is true.
  /// </summary>
  private bool _hasLightColours;
  private Color _lightTextColour;
  private Color _lightBackgroundColour;
  private Brush _lightStroke;

  private static void OnThemeChanged(BindableObject bindable, object oldValue, object newValue)
  {
    // The boxed enum only matches when newValue is a ThemeMode, so any other value changes
    // nothing.
    if (!(bindable is TextAndImageButtonTemplate template && newValue is TextAndImageButtonTemplate.ThemeMode themeMode))
      return;
    if (themeMode == TextAndImageButtonTemplate.ThemeMode.Light)
    {
      // If Dark was never applied, the XAML look is still in place and there is nothing to
      // restore.
      if (template._hasLightColours)
      {
        template.TitleView.TextColor = template._lightTextColour;
        template.ButtonBase.BackgroundColor = template._lightBackgroundColour;
        template.ButtonBase.Stroke = template._lightStroke;
      }
      return;
    }
    // Only Dark gets here. Light puts back the Gray200 stroke and default colours from the XAML
    // that were saved before the first switch to Dark.
    if (!template._hasLightColours)
    {
      template._lightTextColour = template.TitleView.TextColor;
      template._lightBackgroundColour = template.ButtonBase.BackgroundColor;
      template._lightStroke = template.ButtonBase.Stroke;
      template._hasLightColours = true;
    }
    template.TitleView.TextColor = Colors.White;
    template.ButtonBase.BackgroundColor = Colors.Black;
    // The Color converts implicitly to a solid brush, so the border matches the black background.
    template.ButtonBase.Stroke = Colors.Black;
  }

  private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
  {
    // A null title fails the string test, so TitleView keeps its previous text instead of being
    // cleared.
    if (!(bindable is TextAndImageButtonTemplate template && newValue is string title))
      return;
    template.TitleView.Text = title;
  }

  private static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
  {
    if (!(bindable is TextAndImageButtonTemplate template && newValue is string source))
      return;
    template.ImageView.Source = source;
  }

  private static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
  {
    // As with Title and Source, a null command is ignored here, so ButtonBase keeps the command it
    // already has.
    if (!(bindable is TextAndImageButtonTemplate template && newValue is ICommand command))
      return;
    template.ButtonBase.TappedCommand = command;
  }

  private static void OnCommandParameterChanged(BindableObject bindable, object oldValue, object newValue)
  {
    // Any non-null object is forwarded, while null leaves the earlier parameter on ButtonBase.
    if (!(bindable is TextAndImageButtonTemplate template) || newValue == null)
      return;
    template.ButtonBase.CommandParameter = newValue;
  }

  /// <summary>
  /// Sets the bindable Command back to null through the property setter, which runs its equality
  /// check and change notification.
  /// </summary>
  public void Dispose() => this.Command = null;
}
