/*
 * A templated view that exposes a card model and a Prism command taking a CategoryModel as one-way
 * bindable properties for its template to bind to. Disposing it clears the command.
 */
#nullable disable
using CommunityToolkit.Maui.Extensions;
using Prism.Commands;
using velvivan.Models.Cards;
using velvivan.Models.Categories;
using velvivan.Views.Templates.Buttons;

namespace velvivan.Views.Cards.Advance;

public partial class AvailableMapsCard : TemplatedView, IDisposable {

    #region bindable

    public static readonly BindableProperty CardProperty = BindableProperty.Create(
        nameof(Card),
        typeof(CardModel),
        typeof(AvailableMapsCard),
        null,
        BindingMode.OneWay
    );

    public CardModel Card {
        get => (CardModel) GetValue(CardProperty);
        set {
            // The Equals check skips both the store and the explicit notification when an equal
            // value is assigned again.
            if (Equals(Card, value)) return;
            SetValue(CardProperty, value);
            OnPropertyChanged(nameof(Card));
        }
    }

    /// <summary>
    /// Defaults to null, so the command is absent until a binding supplies one.
    /// </summary>
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
        nameof(Command),
        typeof(DelegateCommand<CategoryModel>),
        typeof(AvailableMapsCard),
        null,
        BindingMode.OneWay
    );

    public DelegateCommand<CategoryModel> Command {
        get => (DelegateCommand<CategoryModel>) GetValue(CommandProperty);
        set {
            if (Equals(Command, value)) return;
            SetValue(CommandProperty, value);
            OnPropertyChanged(nameof(Command));
        }
    }

    #endregion bindable

    public AvailableMapsCard() {
        // Loads the view's XAML before anything else touches it.
        InitializeComponent();
    }

    // ### Inherited ############################################################################

    public void Dispose() {
        // Assigning through the setter notifies bindings and drops the command reference. A second
        // Dispose returns early at the Equals check.
        Command = null;
    }
}
