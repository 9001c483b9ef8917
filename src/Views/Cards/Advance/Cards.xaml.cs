/*
 * Backs a templated card view whose inputs are all bindable properties: the card model, the user,
 * two flags, a remaining-time string and five commands. When a new CardModel arrives,
 * CardPropertyChanged shows or hides the AdvanceCard element depending on the card's resource
 * type. Every property uses two-way binding, so each can be written from either side. Dispose
 * clears the command references but leaves the card, user, flags and text as they are.
 */
using Prism.Commands;
using Prism.Services;
using velvivan.Constants.Enums;
using velvivan.Models.Cards;
using velvivan.Models.Categories;
using velvivan.Models.User;

namespace velvivan.Views.Cards.Advance;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Cards : TemplatedView, IDisposable
{
    #region Public Properties
    /// <summary>
    /// Default is null, and CardPropertyChanged is registered as the change callback, so visibility
    /// is recalculated whenever the stored card changes.
    /// </summary>
    public static readonly BindableProperty CardProperty =
      BindableProperty.Create(nameof(Card),
          typeof(CardModel),
          typeof(Cards), default(CardModel), BindingMode.TwoWay, null, CardPropertyChanged);

    public CardModel Card
    {
        get => (CardModel)GetValue(CardProperty);
        set
        {
            // Assigning an equal value is a no-op, so neither SetValue nor the extra change
            // notification runs. Bindings write through SetValue directly, so this guard only
            // covers assignments made in code.
            if (Equals(Card, value))
                return;

            SetValue(CardProperty, value);
            OnPropertyChanged(nameof(Card));
        }
    }

    /// <summary>
    /// Declared as a bool property, and bound two-way like the rest.
    /// </summary>
    public static readonly BindableProperty FreeTrialAvailableProperty =
     BindableProperty.Create(nameof(FreeTrialAvailable),
         typeof(bool),
         typeof(Cards), null, BindingMode.TwoWay);

    public bool FreeTrialAvailable
    {
        get => (bool)GetValue(FreeTrialAvailableProperty);
        set
        {
            // Plain bool comparison: assigning the current value raises no notification.
            if (FreeTrialAvailable == value)
                return;

            SetValue(FreeTrialAvailableProperty, value);
            OnPropertyChanged(nameof(FreeTrialAvailable));
        }
    }

    /// <summary>
    /// Stored for bindings only; nothing in this class reads it.
    /// </summary>
    public static readonly BindableProperty UserProperty =
     BindableProperty.Create(nameof(User),
         typeof(UserModel),
         typeof(Cards), default(UserModel), BindingMode.TwoWay);

    public UserModel User
    {
        get => (UserModel)GetValue(UserProperty);
        set
        {
            if (Equals(User, value))
                return;

            SetValue(UserProperty, value);
            OnPropertyChanged(nameof(User));
        }
    }

    /// <summary>
    /// The command properties only hold whatever command the binding source supplies; this
    /// code-behind never executes any of them.
    /// </summary>
    public static readonly BindableProperty MakeInitialQuizCommandProperty =
     BindableProperty.Create(nameof(MakeInitialQuizCommand),
         typeof(DelegateCommand),
         typeof(Cards), default(DelegateCommand), BindingMode.TwoWay);

    public DelegateCommand MakeInitialQuizCommand
    {
        get => (DelegateCommand)GetValue(MakeInitialQuizCommandProperty);
        set
        {
            if (Equals(MakeInitialQuizCommand, value))
                return;

            SetValue(MakeInitialQuizCommandProperty, value);
            OnPropertyChanged(nameof(MakeInitialQuizCommand));
        }
    }

    public static readonly BindableProperty GoToCategoryTabCommandProperty =
     BindableProperty.Create(nameof(GoToCategoryTabCommand),
         typeof(DelegateCommand),
         typeof(Cards), default(DelegateCommand), BindingMode.TwoWay);

    public DelegateCommand GoToCategoryTabCommand
    {
        get => (DelegateCommand)GetValue(GoToCategoryTabCommandProperty);
        set
        {
            if (Equals(GoToCategoryTabCommand, value))
                return;

            SetValue(GoToCategoryTabCommandProperty, value);
            OnPropertyChanged(nameof(GoToCategoryTabCommand));
        }
    }

    /// <summary>
    /// Typed with a CategoryModel parameter, so the execution argument supplied to it must be a
    /// CategoryModel.
    /// </summary>
    public static readonly BindableProperty GoToCategoryCommandProperty =
     BindableProperty.Create(nameof(GoToCategoryCommand),
         typeof(DelegateCommand<CategoryModel>),
         typeof(Cards), default(DelegateCommand<CategoryModel>), BindingMode.TwoWay);

    public DelegateCommand<CategoryModel> GoToCategoryCommand
    {
        get => (DelegateCommand<CategoryModel>)GetValue(GoToCategoryCommandProperty);
        set
        {
            if (Equals(GoToCategoryCommand, value))
                return;

            SetValue(GoToCategoryCommandProperty, value);
            OnPropertyChanged(nameof(GoToCategoryCommand));
        }
    }

    /// <summary>
    /// Parameterised with the CardModel the command acts on, unlike the parameterless quiz and pro
    /// commands.
    /// </summary>
    public static readonly BindableProperty CurrentMapCommandProperty =
     BindableProperty.Create(nameof(CurrentMapCommand),
         typeof(DelegateCommand<CardModel>),
         typeof(Cards), default(DelegateCommand<CardModel>), BindingMode.TwoWay);

    public DelegateCommand<CardModel> CurrentMapCommand
    {
        get => (DelegateCommand<CardModel>)GetValue(CurrentMapCommandProperty);
        set
        {
            if (Equals(CurrentMapCommand, value))
                return;

            SetValue(CurrentMapCommandProperty, value);
            OnPropertyChanged(nameof(CurrentMapCommand));
        }
    }

    public static readonly BindableProperty MakeProCommandProperty =
     BindableProperty.Create(nameof(MakeProCommand),
         typeof(DelegateCommand),
         typeof(Cards), default(DelegateCommand), BindingMode.TwoWay);

    public DelegateCommand MakeProCommand
    {
        get => (DelegateCommand)GetValue(MakeProCommandProperty);
        set
        {
            if (Equals(MakeProCommand, value))
                return;

            SetValue(MakeProCommandProperty, value);
            OnPropertyChanged(nameof(MakeProCommand));
        }
    }

    /// <summary>
    /// Another bool flag, compared by value in its setter like FreeTrialAvailable.
    /// </summary>
    public static readonly BindableProperty BlockedTimerProperty =
     BindableProperty.Create(nameof(BlockedTimer),
         typeof(bool),
         typeof(Cards), null, BindingMode.TwoWay);

    public bool BlockedTimer
    {
        get => (bool)GetValue(BlockedTimerProperty);
        set
        {
            if (BlockedTimer == value)
                return;

            SetValue(BlockedTimerProperty, value);
            OnPropertyChanged(nameof(BlockedTimer));
        }
    }


    public static readonly BindableProperty RemainingTimeProperty =
     BindableProperty.Create(nameof(RemainingTime),
         typeof(string),
         typeof(Cards), default(string), BindingMode.TwoWay);

    public string RemainingTime
    {
        get => (string)GetValue(RemainingTimeProperty);
        set
        {
            // Ordinal comparison: two nulls count as equal, and strings differing only in case are
            // treated as different.
            if (string.Equals(RemainingTime, value, StringComparison.Ordinal))
                return;

            SetValue(RemainingTimeProperty, value);
            OnPropertyChanged(nameof(RemainingTime));
        }
    }
    #endregion

    public Cards()
    {
        // Loads the compiled XAML. CardPropertyChanged reaches AdvanceCard, so this must run
        // before a Card value is applied.
        InitializeComponent();
    }


    /// <summary>
    /// Static because the BindableProperty registration needs a static callback. The instance is
    /// recovered from the bindable argument.
    /// </summary>
    private static void CardPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null new card fails the pattern, so AdvanceCard keeps whatever visibility it had
        // before.
        if (bindable is Cards cards && newValue is CardModel card)
        {
            // For example, a card whose EnumResourceType is CurrentMapCardModel makes AdvanceCard
            // visible.
            switch (card.EnumResourceType)
            {
                case CardResourceTypeEnum.InitialQuizCardModel:
                case CardResourceTypeEnum.AvailableMapsCardModel:
                case CardResourceTypeEnum.CurrentMapCardModel:
                    cards.AdvanceCard.IsVisible = true;
                    break;
                // Every other resource type hides the advance section.
                default:
                    cards.AdvanceCard.IsVisible = false;
                    break;
            }
        }
    }

    /// <summary>
    /// Goes through each setter, so a command that is already null is skipped and the others raise
    /// change notifications. Card, User, FreeTrialAvailable, BlockedTimer and RemainingTime are not
    /// reset.
    /// </summary>
    public void Dispose()
    {
        MakeInitialQuizCommand = null;
        GoToCategoryTabCommand = null;
        GoToCategoryCommand = null;
        CurrentMapCommand = null;
        MakeProCommand = null;
    }
}
