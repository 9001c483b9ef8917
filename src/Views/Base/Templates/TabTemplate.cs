using Microsoft.Maui.Controls;
using System;

namespace velvivan.Views.Base.Templates
{
	/// <inheritdoc />
	public partial class TabTemplate : TemplatedView
	{
		/// <inheritdoc />
		public TabTemplate()
		{
			// Loads the XAML whose ControlTemplate wraps a UraniumUI ButtonView; the template
			// bindings below read the four bindable properties declared here.
			InitializeComponent();
		}

		/// <summary>
		/// Backing store for the <see cref="Text"/> property.
		/// </summary>
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string),typeof(TabTemplate),
			default(string), BindingMode.TwoWay);
		/// <summary>
		/// The text of the tab
		/// </summary>
		public string Text
		{
			get => (string) GetValue(TabTemplate.TextProperty);
			set
			{
				// Ordinal comparison means a change in letter case alone still counts as a new
				// caption and is stored.
				if(!string.Equals(Text, value, StringComparison.Ordinal))
				{
					SetValue(TabTemplate.TextProperty, value);
					// SetValue already raises PropertyChanged when the stored value changes, so
					// listeners receive this name a second time.
					OnPropertyChanged(nameof(Text));
				}
			}
		}

		/// <summary>
		/// Backing store for the <see cref="IsSelected"/> property.
		/// </summary>
		public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create("IsSelected", typeof(bool), typeof(TabTemplate),
			default(bool), BindingMode.TwoWay);
		/// <summary>
		/// Drives the DataTriggers in the template: true gives the BaseLight background with
		/// Gray400 text, false gives BaseDark with BaseLight text.
		/// </summary>
		public bool IsSelected
		{
			get => (bool) GetValue(TabTemplate.IsSelectedProperty);
			set
			{
				if(IsSelected != value)
				{
					SetValue(TabTemplate.IsSelectedProperty, value);
					OnPropertyChanged(nameof(IsSelected));
				}
			}
		}

		/// <summary>
		/// Backing store for the <see cref="Command"/> property.
		/// </summary>
		public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command",typeof(System.Windows.Input.ICommand),typeof(TabTemplate),
			default(System.Windows.Input.ICommand), BindingMode.TwoWay);
		/// <summary>
		/// Registers a command that will be invoked when tab will be tapped.
		/// </summary>
		public System.Windows.Input.ICommand Command
		{
			get => (System.Windows.Input.ICommand) GetValue(TabTemplate.CommandProperty);
			set
			{
				// Equals on two ICommand instances falls back to reference equality unless the
				// command type overrides it.
				if(!Equals(Command, value))
				{
					SetValue(TabTemplate.CommandProperty, value);
					OnPropertyChanged(nameof(Command));
				}
			}
		}

		/// <summary>
		/// Backing store for the <see cref="CommandParameter"/> property.
		/// </summary>
		public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter",typeof(object),typeof(TabTemplate),
			default(object), BindingMode.TwoWay);
		/// <summary>
		/// Parameter that will be send to command when tab will be tapped.
		/// </summary>
		public object CommandParameter
		{
			get => GetValue(TabTemplate.CommandParameterProperty);
			set
			{
				// Object.Equals lets a boxed value equal to the current parameter skip the store.
				if(!Equals(CommandParameter, value))
				{
					SetValue(TabTemplate.CommandParameterProperty, value);
					OnPropertyChanged(nameof(CommandParameter));
				}
			}
		}
	}

}
