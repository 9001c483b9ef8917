/*
 * Defines a templated view whose XAML template binds to four bindable properties: an image string,
 * a selection flag, and a command with its parameter. Each property setter returns early when the
 * value is unchanged, otherwise stores it with SetValue and raises PropertyChanged for that name.
 */
using System.Windows.Input;
using FFImageLoading.Maui;

namespace velvivan.Views.Templates.Selectors;

public partial class ImageTemplate : TemplatedView
{
	#region Image
	public string Image
	{
		get => (string)GetValue(ImageProperty);
		set
		{
			// Ordinal comparison treats strings that differ only by case as different. XAML
			// bindings write through SetValue directly and never run this guard.
			if (string.Equals(Image, value, StringComparison.Ordinal)) return;

			SetValue(ImageProperty, value);
			OnPropertyChanged(nameof(Image));
		}
	}
	public static readonly BindableProperty ImageProperty
		= BindableProperty.Create(nameof(Image), typeof(string), typeof(ImageTemplate), default(string));
	#endregion

	#region IsSelected
	public bool IsSelected
	{
		get => (bool)GetValue(IsSelectedProperty);
		set
		{
			if (IsSelected == value) return;

			SetValue(IsSelectedProperty, value);
			OnPropertyChanged(nameof(IsSelected));
		}
	}
	public static readonly BindableProperty IsSelectedProperty
		= BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(ImageTemplate), false);
	#endregion

	#region Command
	public ICommand Command
	{
		get => (ICommand)GetValue(CommandProperty);
		set
		{
			// object.Equals treats two nulls as equal, so clearing an already-null command changes
			// nothing.
			if (object.Equals(Command, value)) return;

			SetValue(CommandProperty, value);
			OnPropertyChanged(nameof(Command));
		}
	}
	public static readonly BindableProperty CommandProperty
		= BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ImageTemplate), default(ICommand));
	#endregion

	#region CommandParameter
	public object CommandParameter
	{
		get => GetValue(CommandParameterProperty);
		set
		{
			if (object.Equals(CommandParameter, value)) return;

			SetValue(CommandParameterProperty, value);
			OnPropertyChanged(nameof(CommandParameter));
		}
	}
	public static readonly BindableProperty CommandParameterProperty
		= BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ImageTemplate), default(object));
	#endregion


    public ImageTemplate()
	{
        // Builds the template declared in the matching XAML file.
        InitializeComponent();
	}
}
