/*
 * Card view that exposes a card model and a Prism command as bindable properties for XAML binding;
 * Dispose clears the command through its own setter.
 */
using velvivan.Models.Cards;
namespace velvivan.Views.Cards.Advance;

public partial class AvailableMapsProCard : TemplatedView, IDisposable
{
    public CardModel Card
    {
        get => (CardModel)GetValue(CardProperty);
        set
        {
            // Unchanged values return early, skipping SetValue and the extra notification; an
            // equal but distinct model also counts as unchanged.
            if (Equals(Card, value)) return;
            SetValue(CardProperty, value);
            OnPropertyChanged();
        }
    }
    public Prism.Commands.DelegateCommand Command
    {
        get => (Prism.Commands.DelegateCommand)GetValue(CommandProperty);
        set
        {
            if (Equals(Command, value)) return;
            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// No default value is given, so Card reads null until bound.
    /// </summary>
    public static readonly BindableProperty CardProperty = BindableProperty.Create(nameof(Card), typeof(CardModel), typeof(AvailableMapsProCard));
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(Prism.Commands.DelegateCommand), typeof(AvailableMapsProCard));

	public AvailableMapsProCard()
	{
		InitializeComponent();
	}
    public void Dispose()
    {
        Command = null;

    }
}
