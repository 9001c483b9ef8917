/*
 * Holds the values a card template binds to: the card and user models, a free-trial flag, a
 * blocked-timer flag, remaining-time text, and two Prism commands. Each value lives in a
 * BindableProperty. Its CLR wrapper returns early when the new value equals the current one;
 * otherwise it stores the value and raises change notification. Dispose clears only the two
 * commands.
 */
using Prism.Commands;
using velvivan.Models.Cards;
using velvivan.Models.User;

namespace velvivan.Views.Cards.Advance;

public partial class CurrentMapCard : TemplatedView, IDisposable
{
    public static readonly BindableProperty CardProperty =
      BindableProperty.Create(nameof(Card), typeof(CardModel), typeof(CurrentMapCard));
    public CardModel Card
    {
        get => (CardModel)GetValue(CardProperty);
        set
        {
            // Equals handles null on either side, so assigning null over null returns early
            // instead of sending a redundant notification.
            if (Equals(Card, value))
                return;

            SetValue(CardProperty, value);
            // Bindings and XAML assign through SetValue directly, so this equality check and the
            // extra notification run only when code uses the property setter.
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty UserProperty =
      BindableProperty.Create(nameof(User), typeof(UserModel), typeof(CurrentMapCard));
    public UserModel User
    {
        get => (UserModel)GetValue(UserProperty);
        set
        {
            if (Equals(User, value))
                return;

            SetValue(UserProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty FreeTrialAvailableProperty =
      BindableProperty.Create(nameof(FreeTrialAvailable), typeof(bool), typeof(CurrentMapCard));
    public bool FreeTrialAvailable
    {
        get => (bool)GetValue(FreeTrialAvailableProperty);
        set
        {
            if (FreeTrialAvailable == value)
                return;

            SetValue(FreeTrialAvailableProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty CommandProperty =
      BindableProperty.Create(nameof(Command), typeof(DelegateCommand<CardModel>), typeof(CurrentMapCard));
    public DelegateCommand<CardModel> Command
    {
        get => (DelegateCommand<CardModel>)GetValue(CommandProperty);
        set
        {
            if (Equals(Command, value))
                return;

            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty MakeProCommandProperty =
      BindableProperty.Create(nameof(MakeProCommand), typeof(DelegateCommand), typeof(CurrentMapCard));
    public DelegateCommand MakeProCommand
    {
        get => (DelegateCommand)GetValue(MakeProCommandProperty);
        set
        {
            if (Equals(MakeProCommand, value))
                return;

            SetValue(MakeProCommandProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty BlockedTimerProperty =
      BindableProperty.Create(nameof(BlockedTimer), typeof(bool), typeof(CurrentMapCard));
    public bool BlockedTimer
    {
        get => (bool)GetValue(BlockedTimerProperty);
        set
        {
            if (BlockedTimer == value)
                return;

            SetValue(BlockedTimerProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty RemainingTimeProperty =
      BindableProperty.Create(nameof(RemainingTime), typeof(string), typeof(CurrentMapCard));
    public string RemainingTime
    {
        get => (string)GetValue(RemainingTimeProperty);
        set
        {
            // With ordinal comparison, "05:00" replacing "05:00" is skipped, while any character
            // difference, including case, counts as a change.
            if (string.Equals(RemainingTime, value, StringComparison.Ordinal))
                return;

            SetValue(RemainingTimeProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// InitializeComponent builds the XAML-declared content; the bindable properties need no setup
    /// here because their storage is static.
    /// </summary>
    public CurrentMapCard()
    {
        InitializeComponent();
    }

    public void Dispose()
    {
        // Only the command references are released; Card, User and the flags keep their last
        // values after disposal.
        Command = null;
        MakeProCommand = null;
    }
}
