/*
 * Defines a templated badge view driven by four bindable properties: Size, Theme, Text and
 * SimpleBackgroundColor. Each CLR setter skips an equal value, then stores the new value and
 * raises a change notice. When Theme changes, a black or white background is filled in only if no
 * background color has been set, so an explicit color survives theme switches. The background
 * callback writes the incoming value back, and the setter's equality check turns that write into a
 * no-op.
 */
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;

namespace velvivan.Views.Templates.Badges;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SimpleTemplate : TemplatedView
{

	#region Size Property

	public static readonly BindableProperty SizeProperty = BindableProperty.Create(
			"Size", typeof(SizeMode), typeof(SimpleTemplate),
			SizeMode.Medium, BindingMode.TwoWay
	);

	public SizeMode Size
	{
		set
		{
			// Bindings and styles call SetValue directly, so this check and the extra notice apply
			// only when the property is assigned from code.
			if (Size == value)
				return;
			SetValue(SizeProperty, value);
			OnPropertyChanged(nameof(Size));
		}
		get => (SizeMode)GetValue(SizeProperty);
	}
    #endregion

    #region Theme Property

    public static readonly BindableProperty ThemeProperty = BindableProperty.Create(
	"Theme", typeof(ThemeMode), typeof(SimpleTemplate),
	ThemeMode.Light, BindingMode.TwoWay, propertyChanged: ThemePropertyChanged
);

	/// <summary>
	/// This runs only when Theme actually changes, so the Light default alone never fills in a
	/// color. For example, switching to Dark with no color set gives "#000000", while an existing
	/// "#FF0000" is kept.
	/// </summary>
	static void ThemePropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is not SimpleTemplate badgeView || newValue is not ThemeMode themeMode) return;

		badgeView.SimpleBackgroundColor = themeMode switch
		{
			ThemeMode.Dark => badgeView.SimpleBackgroundColor ?? "#000000",
			ThemeMode.Light => badgeView.SimpleBackgroundColor ?? "#FFFFFF",
			_ => badgeView.SimpleBackgroundColor
		};
	}

	public ThemeMode Theme
	{
		set
		{
			if (Theme == value)
				return;
			SetValue(ThemeProperty, value);
			OnPropertyChanged(nameof(Theme));
		}
		get => (ThemeMode)GetValue(ThemeProperty);
	}
    #endregion

    #region Text Property

    public static readonly BindableProperty TextProperty = BindableProperty.Create(
	"Text", typeof(string), typeof(SimpleTemplate),
	default(string), BindingMode.TwoWay
);

	public string Text
	{
		set
		{
			// The ordinal comparison is case-sensitive, so changing "ok" to "OK" counts as a
			// change.
			if (string.Equals(Text, value, StringComparison.Ordinal))
				return;
			SetValue(TextProperty, value);
			OnPropertyChanged(nameof(Text));
		}
		get => (string)GetValue(TextProperty);
	}
    #endregion

    #region SimpleBackgroundColor Property

    public static readonly BindableProperty SimpleBackgroundColorProperty = BindableProperty.Create(
			"SimpleBackgroundColor", typeof(string), typeof(SimpleTemplate),
			default(string), BindingMode.TwoWay, propertyChanged: SimpleBackgroundColorPropertyChanged
	    );

	static void SimpleBackgroundColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is not SimpleTemplate badgeView || newValue is not string str)
			return;

		if (str == null && badgeView.Theme == ThemeMode.Dark)
			badgeView.SimpleBackgroundColor = "#000000";
		else if (str == null && badgeView.Theme == ThemeMode.Light)
			badgeView.SimpleBackgroundColor = "#FFFFFF";
		else
			badgeView.SimpleBackgroundColor = str;
	}

	public string SimpleBackgroundColor
	{
		set
		{
			// The change callback assigns the same string back, and this equality check stops that
			// from looping.
			if (string.Equals(SimpleBackgroundColor, value, StringComparison.Ordinal))
				return;
			SetValue(SimpleBackgroundColorProperty, value);
			OnPropertyChanged(nameof(SimpleBackgroundColor));
		}
		get => (string)GetValue(SimpleBackgroundColorProperty);
	}
	#endregion
	public SimpleTemplate()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Medium is the default size.
	/// </summary>
	public enum SizeMode
	{
		Small, Medium
	}

	public enum ThemeMode
	{
		Light, Dark
	}
}
