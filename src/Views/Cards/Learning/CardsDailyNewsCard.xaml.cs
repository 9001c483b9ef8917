/*
 * Shows a templated card view whose LearningCardsDailyNewsCard element is visible only for daily
 * news cards. Card and Command are bindable properties that bind two-way by default, and their
 * setters skip values equal to the current one. Assigning Card runs the static CardPropertyChanged
 * callback, which sets the visibility from the card's EnumResourceType. Dispose clears Command.
 */
using System;
using velvivan.Constants.Enums;
using velvivan.Models.Cards;

namespace velvivan.Views.Cards.Learning;

public partial class CardsDailyNewsCard : TemplatedView, IDisposable
{
    public static readonly BindableProperty CardProperty = BindableProperty.Create(
       propertyName: "Card",
       returnType: typeof(CardModel),
       declaringType: typeof(CardsDailyNewsCard),
       defaultValue: default(CardModel),
       propertyChanged: CardPropertyChanged,
       defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
    propertyName: "Command",
    returnType: typeof(Prism.Commands.DelegateCommand),
    declaringType: typeof(CardsDailyNewsCard),
    defaultValue: default(Prism.Commands.DelegateCommand),
    defaultBindingMode: BindingMode.TwoWay);

    public CardModel Card
    {
        get { return (CardModel)GetValue(CardProperty); }
        set
        {
            if (Equals(Card, value))
                return;

            SetValue(CardProperty, value);
            OnPropertyChanged();
        }
    }

    public Prism.Commands.DelegateCommand Command
    {
        get { return (Prism.Commands.DelegateCommand)GetValue(CommandProperty); }
        set
        {
            if (Equals(Command, value))
                return;

            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }

    public CardsDailyNewsCard()
    {
        InitializeComponent();
    }

    private static void CardPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Nothing happens when Card is set to null, so the element keeps its previous visibility.
        if (bindable is CardsDailyNewsCard _this
            && newValue is CardModel card)
        {
            switch (card.EnumResourceType)
            {
                // DailyNewsCardModel is the only type that shows the element; every other type
                // hides it.
                case CardResourceTypeEnum.DailyNewsCardModel:
                    _this.LearningCardsDailyNewsCard.IsVisible = true;
                    break;
                default:
                    _this.LearningCardsDailyNewsCard.IsVisible = false;
                    break;
            }
        }
    }

    public void Dispose()
    {
        // Goes through the setter, so nothing changes when Command is already null.
        Command = null;
    }
}
