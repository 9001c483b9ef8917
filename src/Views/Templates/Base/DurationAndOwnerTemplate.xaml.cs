/*
 * Holds the data for a templated view that shows an owner image, a duration icon and text in one
 * of two sizes, two types and two themes. Each property setter returns early when the new value
 * equals the current one; otherwise it stores the value through its BindableProperty and raises a
 * change notification. Setting IconType runs a static callback that picks an SVG file name for the
 * post type and writes it into DurationIcon, so the icon follows the type until DurationIcon is
 * set again.
 */
using velvivan.Constants.Enums;

namespace velvivan.Views.Templates.Base;

public partial class DurationAndOwnerTemplate : TemplatedView
{
	public enum Size
	{
		Small,
		Medium

	}
	public enum ThemeMode
	{
		Light,
		Dark
	}
	public enum Type
	{
		Default,
		Detail
	}

	public static readonly BindableProperty OwnerImageProperty =
		BindableProperty.Create(nameof(OwnerImage), typeof(string), typeof(DurationAndOwnerTemplate), defaultValue: default(string));
	public string OwnerImage
	{
		get => (string)GetValue(OwnerImageProperty);
		set
		{
			// The ordinal comparison is case-sensitive, so values that differ only in letter case
			// count as a change and are stored.
			if (string.Equals(OwnerImage, value, StringComparison.Ordinal))
			{
				return;
			}
			SetValue(OwnerImageProperty, value);
			// CallerMemberName fills in the property name, so listeners are told that OwnerImage
			// changed.
			OnPropertyChanged();
		}
	}

	public static readonly BindableProperty DurationIconProperty =
	BindableProperty.Create(nameof(DurationIcon), typeof(string), typeof(DurationAndOwnerTemplate), defaultValue: default(string));
	public string DurationIcon
	{
		get => (string)GetValue(DurationIconProperty);
		set
		{
			if (string.Equals(DurationIcon, value, StringComparison.Ordinal))
			{
				return;
			}
			SetValue(DurationIconProperty, value);
			OnPropertyChanged();
		}
	}

	public static readonly BindableProperty TextProperty =
	BindableProperty.Create(nameof(Text), typeof(string), typeof(DurationAndOwnerTemplate), defaultValue: default(string));
	public string Text
	{
		get => (string)GetValue(TextProperty);
		set
		{
			if (string.Equals(Text, value, StringComparison.Ordinal))
			{
				return;
			}
			SetValue(TextProperty, value);
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// With no value set, DurationAndOwnerSize reads as Medium, and the type and theme below read
	/// as Default and Light.
	/// </summary>
	public static readonly BindableProperty DurationAndOwnerSizeProperty =
	BindableProperty.Create(nameof(DurationAndOwnerSize), typeof(Size), typeof(DurationAndOwnerTemplate), defaultValue: DurationAndOwnerTemplate.Size.Medium);
	public Size DurationAndOwnerSize
	{
		get => (Size)GetValue(DurationAndOwnerSizeProperty);
		set
		{
			if (DurationAndOwnerSize == value)
			{
				return;
			}
			SetValue(DurationAndOwnerSizeProperty, value);
			OnPropertyChanged();
		}
	}
	public static readonly BindableProperty DurationAndOwnerTypeProperty =
BindableProperty.Create(nameof(DurationAndOwnerType), typeof(Type), typeof(DurationAndOwnerTemplate), defaultValue: DurationAndOwnerTemplate.Type.Default);
	public Type DurationAndOwnerType
	{
		get => (Type)GetValue(DurationAndOwnerTypeProperty);
		set
		{
			if (DurationAndOwnerType == value)
			{
				return;
			}
			SetValue(DurationAndOwnerTypeProperty, value);
			OnPropertyChanged();
		}
	}

	public static readonly BindableProperty ThemeProperty =
	BindableProperty.Create(nameof(Theme), typeof(ThemeMode), typeof(DurationAndOwnerTemplate), defaultValue: ThemeMode.Light);
	public ThemeMode Theme
	{
		get => (ThemeMode)GetValue(ThemeProperty);
		set
		{
			if (Theme == value)
			{
				return;
			}
			SetValue(ThemeProperty, value);
			OnPropertyChanged();
		}
	}



	/// <summary>
	/// IconTypePropertyChanged runs only when the stored value actually changes, so the icon is set
	/// once per change of type.
	/// </summary>
	public static readonly BindableProperty IconTypeProperty =
	BindableProperty.Create(nameof(IconType), typeof(PostTypeEnum), typeof(DurationAndOwnerTemplate), defaultValue: null, propertyChanged: IconTypePropertyChanged);
	public PostTypeEnum IconType
	{
		get => (PostTypeEnum)GetValue(IconTypeProperty);
		set
		{
			if (IconType == value)
			{
				return;
			}
			SetValue(IconTypeProperty, value);
			OnPropertyChanged();
		}
	}

	public DurationAndOwnerTemplate()
	{
		InitializeComponent();
	}

	private static void IconTypePropertyChanged(BindableObject bindable, object oldValue, object newValue)
	{
		// The pattern checks skip the mapping when the new value is null or is not a PostTypeEnum.
		if (bindable is DurationAndOwnerTemplate control && newValue is PostTypeEnum type)
		{
			// Podcast maps to "podcast.svg", and both Pill and any value not listed map to
			// "article.svg".
			control.DurationIcon = type switch
			{
				PostTypeEnum.Pill => "article.svg",
				PostTypeEnum.Podcast => "podcast.svg",
				PostTypeEnum.Video => "video.svg",
				PostTypeEnum.Quiz => "question.svg",
				_ => "article.svg",
			};
		}
	}
}
