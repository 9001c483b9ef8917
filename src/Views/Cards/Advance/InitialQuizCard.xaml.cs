/*
 * A templated card view that exposes a card model and a command as bindable properties for its
 * compiled XAML template. The constructor loads that template, and Dispose sets the command to
 * null.
 */
using CommunityToolkit.Maui.Converters;
using FFImageLoading.Maui;
using Prism.Commands;
using velvivan.Controls.Cards;
using velvivan.Models.Cards;

using velvivan.Views.Templates.Buttons;
using static velvivan.Controls.Cards.CardHeaderTemplate;
using static velvivan.Views.Templates.Buttons.DefaultTemplate;


namespace velvivan.Views.Cards.Advance;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class InitialQuizCard : TemplatedView, IDisposable
{
    /// <summary>
    /// Registered with a null default and one-way binding, with no change callback, so a new model
    /// reaches the template only through binding.
    /// </summary>
    public static readonly BindableProperty CardProperty =
            BindableProperty.Create(nameof(Card), typeof(CardModel), typeof(InitialQuizCard), null, BindingMode.OneWay, null, null, null, null, null);

    public CardModel Card
    {
        get => (CardModel)GetValue(CardProperty);
        set
        {
            // An equal value returns early, so neither SetValue nor the change notification runs.
            if (Equals(Card, value))
                return;
            SetValue(CardProperty, value);
            OnPropertyChanged(nameof(Card));
        }
    }

    /// <summary>
    /// Registered the same way as CardProperty, and its setter follows the same early-return
    /// pattern.
    /// </summary>
    public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(DelegateCommand), typeof(InitialQuizCard), null, BindingMode.OneWay, null, null, null, null, null);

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


    public InitialQuizCard()
    {
        InitializeComponent();
    }

    public void Dispose()
    {
        // This goes through the setter, so when Command is already null nothing happens.
        Command = null;
    }
}
