/*
 * Templated MAUI view that exposes a card model and a Prism command as one-way bindable properties
 * for its XAML template, and clears the command when disposed.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Prism.Commands;
using velvivan.Models.Cards;

namespace velvivan.Views.Cards.Learning;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DailyNewsCard : global::Microsoft.Maui.Controls.TemplatedView, global::System.IDisposable
{
	/// <summary>
	/// Both properties default to null and bind one-way, from source to view.
	/// </summary>
	public static readonly BindableProperty CardProperty = BindableProperty.Create("Card", typeof(CardModel), typeof(DailyNewsCard), null, BindingMode.OneWay, null, null, null, null, null);
	public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(DelegateCommand), typeof(DailyNewsCard), null, BindingMode.OneWay, null, null, null, null, null);
	public CardModel Card
	{
		get
		{
			return (CardModel)GetValue(CardProperty);
		}
		set
		{
			// When the new value equals the current one, SetValue and the change notification are
			// both skipped.
			if (!object.Equals(Card, value))
			{
				SetValue(CardProperty, value);
				OnPropertyChanged("Card");
			}
		}
	}
	public DelegateCommand Command
	{
		get
		{
			return (DelegateCommand)GetValue(CommandProperty);
		}
		set
		{
			if (!object.Equals(Command, value))
			{
				SetValue(CommandProperty, value);
				OnPropertyChanged("Command");
			}
		}
	}
	public DailyNewsCard()
	{
		InitializeComponent();
	}
	public void Dispose()
	{
		// Goes through the setter, so a notification is raised only if a command was set.
		Command = null;
	}
}
