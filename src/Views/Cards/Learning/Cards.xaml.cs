/*
 * Shows a templated card view whose LearningCards element is visible only for pill, podcast, video
 * and quiz cards. Card and Command are bindable properties that bind two-way by default. Assigning
 * Card runs the static CardPropertyChanged callback, which sets the visibility from the card's
 * EnumResourceType. Dispose clears Command so the view stops holding the command.
 */
using System;
using velvivan.Constants.Enums;
using velvivan.Models.Cards;

namespace velvivan.Views.Cards.Learning;

public partial class Cards : TemplatedView, IDisposable
{
    public static readonly BindableProperty CardProperty = BindableProperty.Create(
       propertyName: "Card",
       returnType: typeof(CardModel),
       declaringType: typeof(Cards),
       defaultValue: default(CardModel),
       propertyChanged: CardPropertyChanged, 
       defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
    propertyName: "Command",
    returnType: typeof(Prism.Commands.DelegateCommand),
    declaringType: typeof(Cards),
    defaultValue: default(Prism.Commands.DelegateCommand),
    defaultBindingMode: BindingMode.TwoWay);

    public CardModel Card
    {
        get { return (CardModel)GetValue(CardProperty); }
        set
        {
            // Assigning an equal value returns early, so it makes no SetValue call and raises no
            // extra change notification.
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

    public Cards()
    {
        InitializeComponent();
    }

    private static void CardPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null Card, or a value that is not a CardModel, skips the switch, so LearningCards
        // keeps whatever visibility it had before.
        if (bindable is Cards _this
            && newValue is CardModel card)
        {
            switch (card.EnumResourceType)
            {
                case CardResourceTypeEnum.PillCardModel:
                case CardResourceTypeEnum.PodcastCardModel:
                case CardResourceTypeEnum.VideoCardModel:
                case CardResourceTypeEnum.QuizCardModel:
                    // Four card types share this branch; any other EnumResourceType falls to the
                    // default case and hides the element.
                    _this.LearningCards.IsVisible = true;
                    break;
                default:
                    _this.LearningCards.IsVisible = false;
                    break;
            }
        }
    }

    public void Dispose()
    {
        Command = null;
    }
}
