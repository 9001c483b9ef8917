/*
 * A MAUI templated view that exposes six bindable properties for its XAML template: two flags, tip
 * text, badge text, an image string and a share command. Each CLR wrapper reads through GetValue.
 * Each setter first compares the new value with the current one, and only when they differ does it
 * call SetValue and then raise a named property-changed notification. Dispose clears the command
 * through the same path.
 */
using System.Windows.Input;

namespace velvivan.Views.Templates.Milestones;

public partial class TipTemplate : TemplatedView, IDisposable
{
	/// <summary>
	/// Defaults to false. No validation or coercion is registered, so any bool is stored as given.
	/// </summary>
	public static readonly BindableProperty IsDisabledProperty = BindableProperty.Create(
		"IsDisabled",
		typeof(bool),
		typeof(TipTemplate),
		false,
		validateValue: null,
		propertyChanged: null,
		propertyChanging: null,
		coerceValue: null,
		defaultValueCreator: null);

	public static readonly BindableProperty IsDialogTipProperty = BindableProperty.Create(
		"IsDialogTip",
		typeof(bool),
		typeof(TipTemplate),
		false,
		validateValue: null,
		propertyChanged: null,
		propertyChanging: null,
		coerceValue: null,
		defaultValueCreator: null);

	/// <summary>
	/// Tip, BadgeText and Image are plain strings that default to null.
	/// </summary>
	public static readonly BindableProperty TipProperty = BindableProperty.Create(
		"Tip",
		typeof(string),
		typeof(TipTemplate),
		null,
		validateValue: null,
		propertyChanged: null,
		propertyChanging: null,
		coerceValue: null,
		defaultValueCreator: null);

	public static readonly BindableProperty BadgeTextProperty = BindableProperty.Create(
		"BadgeText",
		typeof(string),
		typeof(TipTemplate),
		null,
		validateValue: null,
		propertyChanged: null,
		propertyChanging: null,
		coerceValue: null,
		defaultValueCreator: null);

	public static readonly BindableProperty ImageProperty = BindableProperty.Create(
		"Image",
		typeof(string),
		typeof(TipTemplate),
		null,
		validateValue: null,
		propertyChanged: null,
		propertyChanging: null,
		coerceValue: null,
		defaultValueCreator: null);

	/// <summary>
	/// Defaults to null until a command is bound or assigned.
	/// </summary>
	public static readonly BindableProperty ShareCommandProperty = BindableProperty.Create(
		"ShareCommand",
		typeof(ICommand),
		typeof(TipTemplate),
		null,
		validateValue: null,
		propertyChanged: null,
		propertyChanging: null,
		coerceValue: null,
		defaultValueCreator: null);

	public bool IsDisabled
	{
		get
		{
			return (bool)GetValue(IsDisabledProperty);
		}
		set
		{
			// Setting the value it already holds returns without calling SetValue or raising a
			// notification.
			if (IsDisabled != value)
			{
				SetValue(IsDisabledProperty, value);
				OnPropertyChanged("IsDisabled");
			}
		}
	}

	public bool IsDialogTip
	{
		get
		{
			return (bool)GetValue(IsDialogTipProperty);
		}
		set
		{
			if (IsDialogTip != value)
			{
				SetValue(IsDialogTipProperty, value);
				OnPropertyChanged("IsDialogTip");
			}
		}
	}

	public string Tip
	{
		get
		{
			return (string)GetValue(TipProperty);
		}
		set
		{
			// The comparison is ordinal, so "Tip" replacing "tip" counts as a change. Assigning
			// null when the value is already null does nothing.
			if (!string.Equals(Tip, value, StringComparison.Ordinal))
			{
				SetValue(TipProperty, value);
				OnPropertyChanged("Tip");
			}
		}
	}

	public string BadgeText
	{
		get
		{
			return (string)GetValue(BadgeTextProperty);
		}
		set
		{
			if (!string.Equals(BadgeText, value, StringComparison.Ordinal))
			{
				SetValue(BadgeTextProperty, value);
				OnPropertyChanged("BadgeText");
			}
		}
	}

	public string Image
	{
		get
		{
			return (string)GetValue(ImageProperty);
		}
		set
		{
			if (!string.Equals(Image, value, StringComparison.Ordinal))
			{
				SetValue(ImageProperty, value);
				OnPropertyChanged("Image");
			}
		}
	}
	public ICommand ShareCommand
	{
		get
		{
			return (ICommand)GetValue(ShareCommandProperty);
		}
		set
		{
			// This uses object.Equals, so a command counts as unchanged only when it is the same
			// instance or its own Equals override matches.
			if (!object.Equals(ShareCommand, value))
			{
				SetValue(ShareCommandProperty, value);
				OnPropertyChanged("ShareCommand");
			}
		}
	}

	public TipTemplate()
	{
		InitializeComponent();
	}

	public void Dispose()
	{
		// Goes through the setter, so bound listeners are notified. A second Dispose call finds
		// the value already null and does nothing.
		ShareCommand = null;
	}
}
