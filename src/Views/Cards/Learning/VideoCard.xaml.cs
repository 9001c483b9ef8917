/*
 * A templated MAUI view that holds a card model and a command as one-way bindable properties for
 * its template to bind to; disposing it clears the command.
 */
using Microsoft.Maui.Controls.Xaml;
using Prism.Commands;
using velvivan.Constants.Enums;
using velvivan.Models.Cards;

namespace velvivan.Views.Cards.Learning;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class VideoCard : TemplatedView, IDisposable
{
    /// <summary>
    /// Both properties default to null and flow only from binding source to view.
    /// </summary>
    public static readonly BindableProperty CardProperty =
        BindableProperty.Create(nameof(Card), typeof(CardModel), typeof(VideoCard), null, BindingMode.OneWay);

    public static readonly BindableProperty CommandProperty =
       BindableProperty.Create(nameof(Command), typeof(DelegateCommand), typeof(VideoCard), null,BindingMode.OneWay);

    public CardModel Card
    {
        get => (CardModel)GetValue(CardProperty);
        set
        {
            // An equal value returns early, so no SetValue or extra change notification happens.
            if (Equals(Card,value))
                return;

            SetValue(CardProperty, value);
            OnPropertyChanged();
        }
    }

    public DelegateCommand? Command
    {
        get => (DelegateCommand)GetValue(CommandProperty);
        set
        {
            if (Equals(Command, value))
                return;

            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }

    public VideoCard()
    {
        InitializeComponent();
    }

    public void Dispose()
    {
        // Only the command reference is dropped; the card stays set.
        Command = null;

    }
}
