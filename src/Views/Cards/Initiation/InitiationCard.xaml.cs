/*
 * A templated view that shows a card's title with the user's first name filled in. Card and
 * UserFirstName are bindable inputs, and a change to either runs a static handler that recomputes
 * TitleWithUserName from both. The title is formatted only when it holds a "{0}" placeholder and a
 * first name is set. Command holds a delegate command typed to CardModel, and Dispose sets it to
 * null.
 */
using System;
using Microsoft.Maui.Controls;

using Prism.Commands;
using velvivan.Models.Cards;

namespace velvivan.Views.Cards.Initiation;

public partial class InitiationCard : TemplatedView, IDisposable
{
    public CardModel Card
    {
        get => (CardModel)GetValue(CardProperty);
        set
        {
            // Returning early on an equal value skips SetValue and the extra change notification.
            if (Equals(Card, value))
                return;

            SetValue(CardProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The propertyChanged callback runs only after the new value is stored, so the handler reads
    /// the updated Card through the control.
    /// </summary>
    public static readonly BindableProperty CardProperty =
        BindableProperty.Create(nameof(Card), typeof(CardModel), typeof(InitiationCard), defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: CardPropertyChanged);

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

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(DelegateCommand<CardModel>), typeof(InitiationCard), defaultBindingMode: BindingMode.TwoWay);

    public string UserFirstName
    {
        get => (string)GetValue(UserFirstNameProperty);
        set
        {
            if (string.Equals(UserFirstName, value, StringComparison.Ordinal))
                return;

            SetValue(UserFirstNameProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty UserFirstNameProperty =
        BindableProperty.Create(nameof(UserFirstName), typeof(string), typeof(InitiationCard), defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: UserFirstNamePropertyChanged);

    public string TitleWithUserName
    {
        get => (string)GetValue(TitleWithUserNameProperty);
        set
        {
            if (string.Equals(TitleWithUserName, value, StringComparison.Ordinal))
                return;

            SetValue(TitleWithUserNameProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty TitleWithUserNameProperty =
        BindableProperty.Create(nameof(TitleWithUserName), typeof(string), typeof(InitiationCard), defaultBindingMode: BindingMode.TwoWay);

    public InitiationCard()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Callers must ensure Card is non-null, because its Title is read directly. A null title gives
    /// an empty string. A title without "{0}", or a null first name, returns the title unchanged.
    /// Otherwise, the title "Hi {0}!" with the name "Ann" gives "Hi Ann!".
    /// </summary>
    static string GetTitleWithUserName(InitiationCard control)
    {
        var title = control.Card.Title;

        if (title is null)
            return string.Empty;

        if (!title.Contains("{0}"))
            return control.Card.Title;

        if (control.UserFirstName is null)
            return control.Card.Title;

        var titleWithUserName = string.Format(title, control.UserFirstName);

        return titleWithUserName;
    }

    static void CardPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Setting Card to null leaves the previous TitleWithUserName in place.
        if (bindable is not InitiationCard control
            || newValue is not CardModel card)
        {
            return;
        }

        // The title is worked out when Card changes, and again when UserFirstName changes.
        control.TitleWithUserName = GetTitleWithUserName(control);
    }

    static void UserFirstNamePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A first name set before any card arrives is applied later, when Card changes.
        if (bindable is not InitiationCard control || control.Card is null)
            return;

        control.TitleWithUserName = GetTitleWithUserName(control);
    }

    public void Dispose()
    {
        Command = null;
    }
}
