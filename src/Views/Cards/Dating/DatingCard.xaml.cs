/*
 * A templated view that presents one card through four bindable properties: Card, User, Command
 * and CardTitle. The template binds to these. Setting a new card model runs a static change
 * callback that derives the title text from that card. Dispose only clears the command.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Prism.Commands;
using System;
using velvivan.Models.Cards;
using velvivan.Models.User;

namespace velvivan.Views.Cards.Dating
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatingCard : TemplatedView, IDisposable
    {
        /// <summary>
        /// Card is the only property here with a change callback. It runs after the new value is
        /// stored, so the callback can read control.Card.
        /// </summary>
        public static readonly BindableProperty CardProperty =
            BindableProperty.Create(nameof(Card), typeof(CardModel), typeof(DatingCard), default(CardModel), BindingMode.OneWay, null, CardPropertyChanged);

        public static readonly BindableProperty UserProperty =
            BindableProperty.Create(nameof(User), typeof(UserModel), typeof(DatingCard), default(UserModel), BindingMode.OneWay, null, null);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(DelegateCommand<CardModel>), typeof(DatingCard), null, BindingMode.OneWay);

        public static readonly BindableProperty CardTitleProperty =
             BindableProperty.Create(nameof(CardTitle), typeof(string), typeof(DatingCard), null, BindingMode.OneWay);

        public CardModel Card
        {
            get { return (CardModel)GetValue(CardProperty); }
            set
            {
                // This equality check and the extra OnPropertyChanged apply only when code assigns
                // through this setter; bindings set CardProperty directly.
                if (object.Equals(Card, value))
                    return;
                SetValue(CardProperty, value);
                OnPropertyChanged("Card");
            }
        }

        public UserModel User
        {
            get { return (UserModel)GetValue(UserProperty); }
            set
            {
                if (object.Equals(User, value))
                    return;
                SetValue(UserProperty, value);
                OnPropertyChanged("User");
            }
        }

        public DelegateCommand<CardModel> Command
        {
            get { return (DelegateCommand<CardModel>)GetValue(CommandProperty); }
            set
            {
                if (object.Equals(Command, value))
                    return;
                SetValue(CommandProperty, value);
                OnPropertyChanged("Command");
            }
        }

        public string CardTitle
        {
            get { return (string)GetValue(CardTitleProperty); }
            set
            {
                if (string.Equals(CardTitle, value))
                    return;
                SetValue(CardTitleProperty, value);
                OnPropertyChanged("CardTitle");
            }
        }

        public DatingCard()
        {
            InitializeComponent();
        }

        static void CardPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null or non-CardModel value returns early, so clearing Card keeps the previous
            // title.
            if (!(bindable is DatingCard control) || !(newValue is CardModel))
                return;

            // When ShowQuestion is true, the title is the activity's question, or null if
            // UserActivity or Activity is missing. Otherwise it is the topic name, or null without
            // a topic.
            control.CardTitle = control.Card.ShowQuestion ? control.Card.UserActivity?.Activity?.Question : control.Card.Topic?.Name;
        }

        public void Dispose()
        {
            // Only the command reference is released; the card, user and title stay set.
            Command = null;
        }
    }
}
