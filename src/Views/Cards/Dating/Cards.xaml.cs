/*
 * A templated MAUI view that exposes a card, a user and a command as two-way bindable properties.
 * Assigning Card runs CardPropertyChanged, which shows the DatingCard element only for dating-type
 * cards. Dispose releases the command reference.
 */
using Microsoft.Maui.Controls.Xaml;
using velvivan.Constants.Enums;
using velvivan.Models.Cards;
using velvivan.Models.User;

namespace velvivan.Views.Cards.Dating;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Cards : TemplatedView, IDisposable
{
    /// <summary>
    /// Defaults to null; every change of the stored value is routed through CardPropertyChanged.
    /// </summary>
    public static readonly BindableProperty CardProperty =
        BindableProperty.Create(nameof(Card), typeof(CardModel), typeof(Cards), null, BindingMode.TwoWay, propertyChanged: CardPropertyChanged);

    public static readonly BindableProperty UserProperty = BindableProperty.Create(
        nameof(User),
        typeof(UserModel),
        typeof(Cards),
        propertyChanged: null,
        validateValue: null,
        coerceValue: null,
        defaultBindingMode: BindingMode.TwoWay
        );

    public CardModel Card
    {
        get => (CardModel)GetValue(CardProperty);
        set
        {
            // Reassigning an equal card skips both SetValue and the extra change notification.
            if (Equals(Card, value)) return;
            SetValue(CardProperty, value);
            OnPropertyChanged(nameof(Card));
        }
    }
    
    public UserModel User
    {
        get => (UserModel)GetValue(UserProperty);
        set
        {
            if (Equals(User, value)) return;
            SetValue(UserProperty, value);
            OnPropertyChanged(nameof(User));
        }
    }

    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
        nameof(Command),
        typeof(Prism.Commands.DelegateCommand<CardModel>),
        typeof(Cards),
        propertyChanged: null,
        validateValue: null,
        coerceValue: null,
        defaultBindingMode: BindingMode.TwoWay
        );

    public Prism.Commands.DelegateCommand<CardModel> Command
    {
        get => (Prism.Commands.DelegateCommand<CardModel>)GetValue(CommandProperty);
        set
        {
            if (Equals(Command, value)) return;
            SetValue(CommandProperty, value);
            OnPropertyChanged(nameof(Command));
        }
    }
    
    public Cards()
    {
        InitializeComponent();
    }

    private static void CardPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null or non-CardModel new value returns early, so DatingCard keeps its previous
        // visibility.
        if (bindable is not Cards card || newValue is not CardModel cardModel)
            return;
        
        // A DatingCardModel resource type makes DatingCard visible; any other enum value hides it.
        card.DatingCard.IsVisible = cardModel.EnumResourceType == CardResourceTypeEnum.DatingCardModel;
    }
    
    public void Dispose()
    {
        // Goes through the Command setter, so nothing is raised when the command is already null.
        Command = null;
    }
}
