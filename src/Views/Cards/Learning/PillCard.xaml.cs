/*
 * A templated card view that exposes a card model and a Prism delegate command as one-way bindable
 * properties for its XAML template, and clears the command when disposed.
 */
using Prism.Commands;
using velvivan.Models.Cards;

namespace velvivan.Views.Cards.Learning;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PillCard : TemplatedView, IDisposable
{
	public static readonly BindableProperty CardProperty = BindableProperty.Create(
	nameof(Card),
	typeof(CardModel),
	typeof(PillCard),
	null,
	BindingMode.OneWay);
	public CardModel Card
	{
		get => (CardModel)GetValue(CardProperty);
		set
		{
			// Returns early when the value is unchanged, so setting the same card twice raises no
			// extra notification.
			if (Equals(Card, value))
				return;
			SetValue(CardProperty, value);
			OnPropertyChanged(nameof(Card));
		}
	}

	public static readonly BindableProperty CommandProperty = BindableProperty.Create(
	nameof(Command),
	typeof(DelegateCommand),
	typeof(PillCard),
	null,
	BindingMode.OneWay);
	public DelegateCommand Command
	{
		get => (DelegateCommand)GetValue(CommandProperty);
		set
		{
			if (Equals(Command, value))
				return;
			SetValue(CommandProperty, value);
			OnPropertyChanged(nameof(Command));
		}
	}

	public PillCard()
	{
		InitializeComponent();
	}
	public void Dispose()
	{
		// Goes through the setter, which stores null and raises a change notification unless the
		// command is already null.
		Command = null;
	}
}
