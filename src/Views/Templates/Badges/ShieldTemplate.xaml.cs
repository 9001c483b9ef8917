/*
 * Templated badge view with four bindable properties for its XAML template: an image string, a
 * text, a background color and a Size choice. Each wrapper property reads and writes its
 * BindableProperty; a setter returns early when the value is unchanged, otherwise it stores the
 * value and calls OnPropertyChanged explicitly. The constructor loads the XAML.
 */
namespace velvivan.Views.Templates.Badges;

public partial class ShieldTemplate : TemplatedView
{

    /// <summary>
    /// Defaults to null, so no image is set until a consumer assigns one.
    /// </summary>
    public static readonly BindableProperty ImageProperty =
        BindableProperty.Create(nameof(Image), typeof(string), typeof(ShieldTemplate), null);

    public string Image
    {
        get => (string)GetValue(ImageProperty);
        set
        {
            // Equals accepts null on either side, so assigning null when the value is already null
            // returns early.
            if (Equals(Image, value)) return;
            SetValue(ImageProperty, value);
            OnPropertyChanged(nameof(Image));
        }
    }

    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(ShieldTemplate), null);

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set
        {
            if (Equals(Text, value)) return;
            SetValue(TextProperty, value);
            OnPropertyChanged(nameof(Text));
        }
    }

    /// <summary>
    /// This hex color is used until a background is assigned.
    /// </summary>
    public static readonly BindableProperty ShieldBackgroundColorProperty =
        BindableProperty.Create(nameof(ShieldBackgroundColor), typeof(Color), typeof(ShieldTemplate),
            Color.FromArgb("#F6F9FF"));

    public Color ShieldBackgroundColor
    {
        get => (Color)GetValue(ShieldBackgroundColorProperty);
        set
        {
            if (Equals(ShieldBackgroundColor, value)) return;
            SetValue(ShieldBackgroundColorProperty, value);
            OnPropertyChanged(nameof(ShieldBackgroundColor));
        }
    }

    /// <summary>
    /// Medium applies when no size is set.
    /// </summary>
    public static readonly BindableProperty ShieldSizeProperty =
        BindableProperty.Create(nameof(ShieldSize), typeof(Size), typeof(ShieldTemplate), Size.Medium);

    public Size ShieldSize
    {
        get => (Size)GetValue(ShieldSizeProperty);
        set
        {
            // Enum values compare with ==, while the other setters use Equals.
            if (ShieldSize == value) return;
            SetValue(ShieldSizeProperty, value);
            OnPropertyChanged(nameof(ShieldSize));
        }
    }
    
    public ShieldTemplate()
    {
     InitializeComponent();
    }

    public enum Size
    {
        Small,
        Medium
    }
    
}
