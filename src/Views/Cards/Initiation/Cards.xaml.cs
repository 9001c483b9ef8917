/*
 * A card view that exposes a card model, a command taking that model and a first-name string as
 * two-way bindable properties; assigning a card runs a change callback that shows the inner
 * initiation card only for new-user cards.
 */
namespace velvivan.Views.Cards.Initiation;

public partial class Cards : IDisposable
{
    public Cards()
    {
        InitializeComponent();
    }
    public static readonly BindableProperty CardProperty =
        BindableProperty.Create(nameof(Card), typeof(Models.Cards.CardModel), typeof(Cards), null, BindingMode.TwoWay, null, CardPropertyChanged);
    public Models.Cards.CardModel Card {
        get => (Models.Cards.CardModel)GetValue(CardProperty);
        set {
            // Skips SetValue and the extra OnPropertyChanged when the same card is assigned again.
            if (Equals(Card, value))
                return;
            SetValue(CardProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(Prism.Commands.DelegateCommand<Models.Cards.CardModel>), typeof(Cards), null, BindingMode.TwoWay);
    public Prism.Commands.DelegateCommand<Models.Cards.CardModel> Command {
        get => (Prism.Commands.DelegateCommand<Models.Cards.CardModel>)GetValue(CommandProperty);
        set {
            if (Equals(Command, value))
                return;
            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }
    
    public static readonly BindableProperty UserFirstNameProperty =
        BindableProperty.Create(nameof(UserFirstName),typeof(string), typeof(InitiationCard), null, BindingMode.TwoWay);
    public string UserFirstName {
        get => (string)GetValue(UserFirstNameProperty);
        set {
            if (UserFirstName == value) 
                return;
            SetValue(UserFirstNameProperty, value);
            OnPropertyChanged();
        }
    }
    
    
    /// <summary>
    /// Runs after each change of Card; a null or non-CardModel new value returns early, so
    /// InitiationCard keeps its previous visibility, and clearing Card does not hide it.
    /// </summary>
    static void CardPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        if(bindable is not Cards card || newValue is not Models.Cards.CardModel cardModel)
            return;
        
        card.InitiationCard.IsVisible = cardModel.EnumResourceType == Constants.Enums.CardResourceTypeEnum.NewUserCardModel;
    }
    public void Dispose()
    {
        // Drops the view's reference to the command by assigning null through the setter.
        Command = null!;
    }
}
