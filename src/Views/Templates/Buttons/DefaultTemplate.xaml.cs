namespace velvivan.Views.Templates.Buttons;
public partial class DefaultTemplate : global::Microsoft.Maui.Controls.TemplatedView
{
public enum ThemeMode
{
Light,
Dark
}
public enum ButtonType
{
Primary,
Secondary,
Ghost
}
public enum SizeType
{
Small,
Medium
}
public static readonly global::Microsoft.Maui.Controls.BindableProperty ThemeProperty =
		global::Microsoft.Maui.Controls.BindableProperty.Create("Theme", typeof(ThemeMode), typeof(DefaultTemplate), ThemeMode.Light, global::Microsoft.Maui.Controls.BindingMode.TwoWay);

public ThemeMode Theme
	{ 
		get => (ThemeMode)this.GetValue(ThemeProperty);
		set
		{
			if (Theme != value)
			{
				this.SetValue(ThemeProperty, value);
				OnPropertyChanged();
			}
		}
	}
public static readonly global::Microsoft.Maui.Controls.BindableProperty TypeProperty =
		global::Microsoft.Maui.Controls.BindableProperty.Create("Type", typeof(ButtonType), typeof(DefaultTemplate), ButtonType.Primary, global::Microsoft.Maui.Controls.BindingMode.TwoWay);

public ButtonType Type
	{ 
		get => (ButtonType)this.GetValue(TypeProperty);
		set
		{
			if (Type != value)
			{
				this.SetValue(TypeProperty, value);
				OnPropertyChanged();
			}
		}
	}
public static readonly global::Microsoft.Maui.Controls.BindableProperty SizeProperty =
		global::Microsoft.Maui.Controls.BindableProperty.Create("Size", typeof(SizeType), typeof(DefaultTemplate), SizeType.Medium, global::Microsoft.Maui.Controls.BindingMode.TwoWay);

public SizeType Size
	{ 
		get => (SizeType)this.GetValue(SizeProperty);
		set
		{
			if (Size != value)
			{
				this.SetValue(SizeProperty, value);
				OnPropertyChanged();
			}
		}
	}
public static readonly global::Microsoft.Maui.Controls.BindableProperty TitleProperty =
		global::Microsoft.Maui.Controls.BindableProperty.Create("Title", typeof(string), typeof(DefaultTemplate), null, global::Microsoft.Maui.Controls.BindingMode.TwoWay);

public string Title
	{ 
		get => (string)this.GetValue(TitleProperty);
		set
		{
			if (!string.Equals(Title, value, global::System.StringComparison.Ordinal))
			{
				this.SetValue(TitleProperty, value);
				OnPropertyChanged();
			}
		}
	}
public static readonly global::Microsoft.Maui.Controls.BindableProperty IsDisabledProperty =
		global::Microsoft.Maui.Controls.BindableProperty.Create("IsDisabled", typeof(bool), typeof(DefaultTemplate), false, global::Microsoft.Maui.Controls.BindingMode.TwoWay);

public bool IsDisabled
	{ 
		get => (bool)this.GetValue(IsDisabledProperty);
		set
		{
			if (IsDisabled != value)
			{
				this.SetValue(IsDisabledProperty, value);
				OnPropertyChanged();
			}
		}
	}
public static readonly global::Microsoft.Maui.Controls.BindableProperty CommandProperty =
		global::Microsoft.Maui.Controls.BindableProperty.Create("Command", typeof(global::System.Windows.Input.ICommand), typeof(DefaultTemplate), null, global::Microsoft.Maui.Controls.BindingMode.TwoWay);

public global::System.Windows.Input.ICommand Command
	{ 
		get => (global::System.Windows.Input.ICommand)this.GetValue(CommandProperty);
		set
		{
			if (!object.Equals(Command, value))
			{
				this.SetValue(CommandProperty, value);
				OnPropertyChanged();
			}
		}
	}
public static readonly global::Microsoft.Maui.Controls.BindableProperty CommandParameterProperty =
		global::Microsoft.Maui.Controls.BindableProperty.Create("CommandParameter", typeof(object), typeof(DefaultTemplate), null, global::Microsoft.Maui.Controls.BindingMode.TwoWay);

public object CommandParameter
	{ 
		get => this.GetValue(CommandParameterProperty);
		set
		{
			if (!object.Equals(CommandParameter, value))
			{
				this.SetValue(CommandParameterProperty, value);
				OnPropertyChanged();
			}
		}
	}
public DefaultTemplate ()
	{
		InitializeComponent();
	}
}
