/*
 * Defines a templated quiz card view with two bindable properties, the card model and a command,
 * both bound two-way by default. Each CLR setter skips SetValue when the new value equals the
 * current one, and Dispose clears the command.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls.Xaml;
using Prism.Commands;
using velvivan.Controls.Cards;
using velvivan.Models.Cards;
using velvivan.Views.Templates.Buttons;
using SkeletonTemplate = velvivan.Views.Templates.Badges.SkeletonTemplate;

namespace velvivan.Views.Cards.Learning;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class QuizCard : TemplatedView, IDisposable
{
    public QuizCard()
    {
        InitializeComponent();
    }

    /// <summary>
    /// With TwoWay as the default, a value assigned inside the card also flows back to the bound
    /// source.
    /// </summary>
    public static readonly BindableProperty CardProperty = BindableProperty.Create(nameof(Card), typeof(CardModel),
        typeof(QuizCard), defaultBindingMode: BindingMode.TwoWay);

    public CardModel Card
    {
        get => (CardModel)GetValue(CardProperty);
        set
        {
            // Bindings call SetValue directly, so this equality check and the extra
            // OnPropertyChanged run only when code assigns the property.
            if (object.Equals(Card, value))
            {
                return;
            }

            SetValue(CardProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(DelegateCommand),
            typeof(QuizCard), defaultBindingMode: BindingMode.TwoWay);

    public DelegateCommand Command
    {
        get => (DelegateCommand)GetValue(CommandProperty);
        set
        {
            if (object.Equals(Command, value))
            {
                return;
            }

            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }
    
    public void Dispose()
    {
        // Assigning null drops the card's reference to the command; if Command is already null,
        // the setter returns early.
        this.Command = null;
    }
}
