/*
 * Shows a daily partner-activity card only for DailyCoupleUserActivityCardModel cards, with a
 * looping Lottie hearts animation behind a header, an activity counter and message/title text.
 * Card, User, Command and MapsCommand are separate bindable properties. User supplies the partner
 * avatar and the partner name read while rendering a card, and the two commands go to the
 * inherited button and to a second maps button. Each Card change chooses between a pending state
 * (Count above zero) with one dark primary button, and a no-pending state with a message, a light
 * button and the maps button. InitializeButtons rebuilds the button row on each such change.
 */
using System;
using SkiaSharp.Extended.UI.Controls;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Models.Cards;
using velvivan.Models.User;
using velvivan.Utils;
using velvivan.Views.Templates.Avatars;
using velvivan.Views.Templates.Buttons;
using Grid = Microsoft.Maui.Controls.Grid;
using Label = Microsoft.Maui.Controls.Label;
using StackLayout = Microsoft.Maui.Controls.StackLayout;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using TextAlignment = Microsoft.Maui.TextAlignment;
using velvivan.Libraries.Session;

namespace velvivan.Controls.Cards.Daily;

public class Cards : CardBase
{
    /// <summary>
    /// Lottie animation file name, loaded through SKFileLottieImageSource in the constructor.
    /// </summary>
    private const string AnimationViewSource = "HeartsCard.json";

    private readonly Grid _gridBase;
    private readonly SKLottieView _animationView;

    private readonly NumberTemplate _numberTemplate;
    private readonly Label _message;
    /// <summary>
    /// Second button, visible only when there is no pending activity. Its command comes from
    /// MapsCommand.
    /// </summary>
    private readonly DefaultTemplate _buttonMaps;

    private readonly Grid _gridContent;
    /// <summary>
    /// Vertical stack of counter, message and title. InitializeButtons appends the button row last.
    /// </summary>
    private readonly StackLayout _gridInformation;

    public static readonly BindableProperty CardProperty =
        BindableProperty.Create(nameof(Card), typeof(CardModel), typeof(Cards), default(CardModel),
            BindingMode.TwoWay, propertyChanged: CardPropertyChanged);

    public CardModel Card
    {
        get => (CardModel)GetValue(CardProperty);
        set
        {
            if (Equals(Card, value)) return;
            SetValue(CardProperty, value);
            OnPropertyChanged(nameof(Card));
        }
    }

    /// <summary>
    /// UserPropertyChanged updates only the avatar. The partner name is read from User only when
    /// Card changes, so a later User change does not refresh the texts.
    /// </summary>
    public static readonly BindableProperty UserProperty =
        BindableProperty.Create(nameof(User), typeof(UserModel), typeof(Cards), default(UserModel),
            BindingMode.TwoWay, propertyChanged: UserPropertyChanged);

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

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(DelegateCommand), typeof(Cards), default(DelegateCommand),
            BindingMode.TwoWay, propertyChanged: CommandPropertyChanged);

    public DelegateCommand Command
    {
        get => (DelegateCommand)GetValue(CommandProperty);
        set
        {
            if (Equals(Command, value)) return;
            SetValue(CommandProperty, value);
            OnPropertyChanged(nameof(Command));
        }
    }

    public static readonly BindableProperty MapsCommandProperty =
        BindableProperty.Create(nameof(MapsCommand), typeof(DelegateCommand), typeof(Cards), default(DelegateCommand),
            BindingMode.TwoWay, propertyChanged: MapsCommandPropertyChanged);

    public DelegateCommand MapsCommand
    {
        get => (DelegateCommand)GetValue(MapsCommandProperty);
        set
        {
            if (Equals(MapsCommand, value)) return;
            SetValue(MapsCommandProperty, value);
            OnPropertyChanged(nameof(MapsCommand));
        }
    }

    public Cards()
    {
        _gridBase = new Grid();

        // RepeatCount -1 loops without end, and Restart replays from the first frame on each loop.
        _animationView = new SKLottieView
        {
            IsVisible = false,
            VerticalOptions = LayoutOptions.Fill,
            HorizontalOptions = LayoutOptions.Fill,
            RepeatCount = -1,
            RepeatMode = SKLottieRepeatMode.Restart,
        };

        _numberTemplate = new NumberTemplate { VerticalOptions = LayoutOptions.Center };
        _message = new Label
        {
            Margin = new Thickness(6, 12, 6, 0), HorizontalTextAlignment = TextAlignment.Center,
            Style = ResourcesUtils.GetStyleByKey("TextLSatoshiMedium"), VerticalOptions = LayoutOptions.Center
        };
        _buttonMaps = new DefaultTemplate
        {
            HorizontalOptions = LayoutOptions.Center, Theme = DefaultTemplate.ThemeMode.Dark
        };

        _gridContent = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star }
            },
            Margin = new Thickness(18, 24)
        };

        _gridInformation = new StackLayout { VerticalOptions = LayoutOptions.Center };

        _animationView.Source = new SKFileLottieImageSource { File = AnimationViewSource };
        header.Margin = new Thickness(6, 0);
        title.Style = ResourcesUtils.GetStyleByKey("DisplayMSemiboldCondensed");

        _gridInformation.Add(_numberTemplate);
        _gridInformation.Add(_message);
        _gridInformation.Add(title);

        _gridContent.Add(header, 0, 0);
        _gridContent.Add(_gridInformation, 0, 1);

        // Both children share the single default cell, so the animation fills the background
        // behind the content.
        _gridBase.Add(_animationView);
        _gridBase.Add(_gridContent);

        // Stays hidden until a daily activity card is bound.
        IsVisible = false;
        Content = _gridBase;
    }

    /// <summary>
    /// Runs on every Card change. A null or non-CardModel value returns early and keeps the last
    /// rendered state.
    /// </summary>
    private static void CardPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not Cards cards || newValue is not CardModel card) return;

        try
        {
            if (card.EnumResourceType.GetValueOrDefault() != CardResourceTypeEnum.DailyCoupleUserActivityCardModel)
            {
                cards.IsVisible = false;
                return;
            }

            cards.IsVisible = true;
            // For example, Count 3 gives the pending state. Count 0 or lower gives the no-pending
            // state.
            var hasCard = card.Count > 0;

            cards._animationView.IsVisible = true;
            cards.header.Title = card.Type?.Title ?? string.Empty;
            cards.header.DarkIcon = card.Type?.DarkIcon ?? string.Empty;
            cards.header.LightIcon = card.Type?.LightIcon ?? string.Empty;

            cards._numberTemplate.ActivitiesNumber = card.Count;
            cards._message.IsVisible = !hasCard;

            var coupleName = cards.User.CoupleName ?? Translate.Text("YourPartner");

            // With pending activity, {0} in TitlePending receives the partner name; otherwise
            // TitleAlertNoPending is shown unformatted. When TitlePending is null the title keeps
            // its previous text.
            if (card.TitlePending != null)
            {
                cards.title.Text = hasCard
                    ? string.Format(card.TitlePending, coupleName)
                    : card.TitleAlertNoPending;
            }

            // Formatted whatever the value of hasCard, though it is visible only in the no-pending
            // state.
            if (card.TitleNoPending != null)
            {
                cards._message.Text = string.Format(card.TitleNoPending, coupleName);
            }

            // Runs last, so the button row lands after the title in _gridInformation.
            InitializeButtons(cards, card, hasCard);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            
            LocalEnv.Instance.Log.Error("Error in CardPropertyChanged: " + ex.Message, null,
                @"C:\Users\builduser\agent\_work\3\s\velvivan\velvivan\Controls\Cards\Daily\Cards.cs", 194);
        }
    }

    /// <summary>
    /// Only the couple image is used here. A null image becomes an empty string.
    /// </summary>
    private static void UserPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not Cards cards || newValue is not UserModel user) return;

        cards._numberTemplate.CoupleAvatar = user.CoupleImage ?? string.Empty;
    }

    /// <summary>
    /// Only a DelegateCommand value is forwarded. Null is ignored, so the button keeps its previous
    /// command.
    /// </summary>
    private static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not Cards cards || newValue is not DelegateCommand command) return;

        cards.button.Command = command;
    }

    /// <summary>
    /// Same rule as CommandPropertyChanged, but for the maps button.
    /// </summary>
    private static void MapsCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not Cards cards || newValue is not DelegateCommand command) return;

        cards._buttonMaps.Command = command;
    }

    /// <summary>
    /// The inherited button moves into a new horizontal row on each call. The old row, found
    /// through the button's current Parent, is emptied and removed first, so the button is detached
    /// from it before being re-added and rows do not pile up.
    /// </summary>
    private static void InitializeButtons(Cards control, CardModel card, bool hasCard)
    {
        if (control.button.Parent is StackLayout oldButtons && control._gridInformation.Contains(oldButtons))
        {
            oldButtons.Clear();
            control._gridInformation.Remove(oldButtons);
        }

        var stackButtons = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.Center,
            Margin = new Thickness(6, 16, 6, 0),
            Spacing = 12
        };

        // ButtonPending is the default title; the no-pending branch overwrites it with
        // ButtonSeeAgain.
        control.button.Title = card.ButtonPending ?? string.Empty;
        stackButtons.Add(control.button);

        if (!hasCard)
        {
            // No pending activity: a light button plus the maps button beside it, in that order.
            control.button.Theme = DefaultTemplate.ThemeMode.Light;
            control.button.Title = card.ButtonSeeAgain ?? string.Empty;
            control._buttonMaps.Title = card.ButtonNavigate ?? string.Empty;
            control._buttonMaps.IsVisible = true;
            stackButtons.Add(control._buttonMaps);
        }
        else
        {
            // Pending activity: the maps button is hidden and left out of the row, and the button
            // becomes dark primary.
            control._buttonMaps.IsVisible = false;
            control.button.Theme = DefaultTemplate.ThemeMode.Dark;
            control.button.Type = DefaultTemplate.ButtonType.Primary;
        }

        control._gridInformation.Add(stackButtons);
    }
}
