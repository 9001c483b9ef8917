/*
 * A compiled-XAML card view exposing two bindable properties, Card for the model and Command for
 * the action, which a parent binds to. Each setter skips SetValue when the value is unchanged,
 * otherwise stores it and raises a change notification; Dispose clears only Command.
 */
using System;
using velvivan.Models.Cards;
using Prism.Commands;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace velvivan.Views.Cards.Learning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PodcastCard : IDisposable
    {
        public PodcastCard()
        {
            InitializeComponent();
        }

        public static readonly BindableProperty CardProperty =
            BindableProperty.Create(nameof(Card),
                typeof(CardModel),
                typeof(PodcastCard));

        public CardModel Card
        {
            get { return (CardModel)GetValue(CardProperty); }
            set
            {
                // Static object.Equals treats two nulls or equal models as no change, so no
                // notification is raised.
                if (Equals(Card, value))
                {
                    return;
                }
                SetValue(CardProperty, value);
                OnPropertyChanged(nameof(Card));
            }
        }

        public static readonly BindableProperty CommandProperty =
           BindableProperty.Create(nameof(Command),
               typeof(DelegateCommand),
               typeof(PodcastCard));

        public DelegateCommand Command
        {
            get { return (DelegateCommand)GetValue(CommandProperty); }
            set
            {
                if (Equals(Command, value))
                {
                    return;
                }
                SetValue(CommandProperty, value);
                OnPropertyChanged(nameof(Command));
            }
        }

        public void Dispose()
        {
            // Going through the setter raises a change only if a command was set; Card is left
            // untouched.
            Command = null;
        }
    }
}
