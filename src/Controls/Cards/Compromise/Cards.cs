/*
 * Shows a promotional or next-step card only when the bound CardModel's resource type is one of
 * five accepted kinds, and hides itself otherwise. The constructor builds one fixed layout: an
 * image row above a content grid holding the header, title, subtitle and button.
 * CardPropertyChanged refills those same views each time Card changes. Image, texts and button
 * labels depend on the card type and on the session's remote-config IsSpecialPaywall flag. Each
 * accepted type also sets its own CommandParameter string on the button next to the shared
 * Command.
 */
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using System;
using System.Collections.Generic;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Models.Cards;
using velvivan.Utils;
using velvivan.Views.Templates.Buttons;
using Grid = Microsoft.Maui.Controls.Grid;
using Label = Microsoft.Maui.Controls.Label;
using velvivan.Libraries.Session;

namespace velvivan.Controls.Cards.Compromise;

public class Cards : CardBase
{
    /// <summary>
    /// Allow-list of rendered resource types. A card with any other type, or with no type, leaves
    /// the control hidden.
    /// </summary>
    private readonly List<CardResourceTypeEnum> _compromiseCards = new()
    {
        CardResourceTypeEnum.MakePremiumCardModel, CardResourceTypeEnum.MakePremiumWebinarCardModel,
        CardResourceTypeEnum.NexStepCardModel, CardResourceTypeEnum.CoupleInvitationCardModel,
        CardResourceTypeEnum.PromotionCardModel
    };

    private readonly Grid _gridBase;
    private readonly Grid _gridContent;
    /// <summary>
    /// Promotion banner line above the title. Its visibility and text are set per card in
    /// CardPropertyChanged.
    /// </summary>
    private readonly Label _headerText;

    /// <summary>
    /// A change runs CardPropertyChanged. TwoWay lets a value set on the control flow back to the
    /// binding source.
    /// </summary>
    public static readonly BindableProperty CardProperty =
        BindableProperty.Create(nameof(Card), typeof(CardModel), typeof(Cards), propertyChanged: CardPropertyChanged,
            defaultBindingMode: BindingMode.TwoWay);

    public CardModel Card
    {
        get => (CardModel)GetValue(CardProperty);
        set
        {
            // Returning on an equal value skips the SetValue and the extra change notification.
            if (Equals(Card, value)) return;
            SetValue(CardProperty, value);
            OnPropertyChanged(nameof(Card));
        }
    }

    /// <summary>
    /// Read only while a NexStepCardModel is rendered. The property has no change callback, so
    /// setting it after Card is bound does not re-format the title.
    /// </summary>
    public static readonly BindableProperty CoupleNameProperty =
        BindableProperty.Create(nameof(CoupleName), typeof(string), typeof(Cards), null,
            BindingMode.TwoWay);

    public string CoupleName
    {
        get => (string)GetValue(CoupleNameProperty);
        set
        {
            if (string.Equals(CoupleName, value, StringComparison.Ordinal)) return;
            SetValue(CoupleNameProperty, value);
            OnPropertyChanged(nameof(CoupleName));
        }
    }

    /// <summary>
    /// Forwards the command to the inherited button as soon as it is bound. A null or
    /// non-DelegateCommand&lt;string&gt; value returns early and leaves the previous command on the
    /// button.
    /// </summary>
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(DelegateCommand<string>), typeof(Cards),
            propertyChanged: (bindable, _, newValue) =>
            {
                if (bindable is not Cards cards || newValue is not DelegateCommand<string> command) return;

                cards.button.Command = command;
            }, defaultBindingMode: BindingMode.TwoWay);

    public DelegateCommand<string> Command
    {
        get => (DelegateCommand<string>)GetValue(CommandProperty);
        set
        {
            if (Equals(Command, value)) return;
            SetValue(CommandProperty, value);
            OnPropertyChanged(nameof(Command));
        }
    }

    public Cards()
    {
        // Row 0 is star-sized and takes the image; row 1 is auto-sized and takes the content grid.
        _gridBase = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = GridLength.Auto }
            },
            RowSpacing = 0
        };

        // Four auto rows, which the Add calls below fill as 0 header, 1 title, 2 subtitle and 3
        // button.
        _gridContent = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto }
            },
            RowSpacing = 6,
            VerticalOptions = LayoutOptions.Fill
        };

        _headerText = new Label
        {
            Style = ResourcesUtils.GetStyleByKey("DisplaySSemiboldCondensed"),
            FontSize = 22,
            TextColor = ResourcesUtils.GetColorByKey("BaseLight"),
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center
        };

        // These are defaults before any card arrives. CardPropertyChanged overrides the button
        // theme for each card.
        button.Margin = new Thickness(0, 12, 0, 24);
        button.Theme = DefaultTemplate.ThemeMode.Dark;

        // Hidden by default; only the webinar card turns it on.
        subtitle.IsVisible = false;
        subtitle.Style = ResourcesUtils.GetStyleByKey("DisplaySRegular");
        subtitle.TextColor = ResourcesUtils.GetColorByKey("Gray500");

        image.Margin = new Thickness(24, 0);

        _gridContent.Add(_headerText, 0, 0);
        _gridContent.Add(title, 0, 1);
        _gridContent.Add(subtitle, 0, 2);
        _gridContent.Add(button, 0, 3);

        _gridBase.Add(image, 0, 0);
        _gridBase.Add(_gridContent, 0, 1);

        // Stays hidden until a card with an accepted type is bound.
        IsVisible = false;
        Margin = 24;
        Content = _gridBase;
    }

    /// <summary>
    /// Runs on every Card change. A null or non-CardModel value returns before touching visibility,
    /// so the last rendered card stays on screen.
    /// </summary>
    private static void CardPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not Cards cards || newValue is not CardModel card) return;

        try
        {
            // For example, a MovieCardModel card fails the Contains check and the control hides. A
            // PromotionCardModel card passes.
            if (!card.EnumResourceType.HasValue || !cards._compromiseCards.Contains(card.EnumResourceType.Value))
            {
                cards.IsVisible = false;
                return;
            }

            cards.IsVisible = true;
            // Reset before the switch so that a subtitle shown for an earlier webinar card does
            // not linger on other types.
            cards.subtitle.IsVisible = false;

            var isPromotionCard = card.EnumResourceType == CardResourceTypeEnum.PromotionCardModel;
            // A session without RemoteConfig counts as a normal paywall.
            var isSpecialPaywall = LocalEnv.Instance.CurrentSession.RemoteConfig?.IsSpecialPaywall ?? false;
            // In special-paywall mode SpecialImage is used, and Image is the fallback when
            // SpecialImage is null. Outside that mode SpecialImage is ignored.
            var imageSource = isSpecialPaywall ? card.SpecialImage ?? card.Image : card.Image;

            // A null or empty source leaves the previously loaded image in place. The Uri
            // constructor throws on a relative or malformed string; the catch below then handles
            // it, and the later steps are not applied.
            if (!String.IsNullOrEmpty(imageSource))
            {
                cards.image.Source = new UriImageSource
                {
                    Uri = new Uri(imageSource),
                    CacheValidity = DurationCache
                };
            }

            // Visibility checks both promotion titles, but the text comes from only one of them,
            // chosen by the paywall mode.
            cards._headerText.IsVisible = !String.IsNullOrEmpty(card.TitlePromotion) ||
                                          !String.IsNullOrEmpty(card.SpecialTitlePromotion);
            cards._headerText.Text = (isSpecialPaywall ? card.SpecialTitlePromotion : card.TitlePromotion) ?? string.Empty;

            // Must run before the switch, because the NexStep and webinar cases overwrite
            // title.Text afterwards.
            SetTitle(cards, card, isPromotionCard, isSpecialPaywall);

            // Promotion cards get a dark button and all other accepted types a light one.
            cards.button.Theme = isPromotionCard
                ? DefaultTemplate.ThemeMode.Dark
                : DefaultTemplate.ThemeMode.Light;
            cards.button.Type = DefaultTemplate.ButtonType.Primary;

            if (card.EnumResourceType.HasValue)
            {
                switch (card.EnumResourceType.Value)
                {
                    case CardResourceTypeEnum.MovieCardModel:
                    case CardResourceTypeEnum.NewUserCardModel:
                        break;
                    case CardResourceTypeEnum.NexStepCardModel:
                        // card.Title is used as a format string with {0} for the partner name.
                        // With CoupleName null, the translated "YourPartner" text fills {0}. A
                        // malformed format string throws and is caught below.
                        if (card.Title != null)
                        {
                            var coupleName = cards.CoupleName ?? Translate.Text("YourPartner");
                            cards.title.Text = string.Format(card.Title, coupleName);
                        }

                        cards.button.Title = Translate.Text("ChangeToStablePhase");
                        cards.button.CommandParameter = "GoStable";
                        break;
                    case CardResourceTypeEnum.MakePremiumCardModel:
                        cards.button.Title = Translate.Text("StartYourFreeTrial");
                        cards.button.CommandParameter = "GoPro";
                        break;
                    case CardResourceTypeEnum.CoupleInvitationCardModel:
                        cards.button.Title = Translate.Text("LinkPartner");
                        cards.button.CommandParameter = "InvitePartner";
                        break;
                    case CardResourceTypeEnum.MakePremiumWebinarCardModel:
                        // Only this case shows the subtitle. Title, subtitle and button text come
                        // straight from the card, and only the button falls back to a translation.
                        cards.subtitle.IsVisible = true;
                        cards.button.Title = card.ButtonText ?? Translate.Text("StartYourFreeTrial");
                        cards.title.Text = card.Title ?? string.Empty;
                        cards.subtitle.Text = card.Description ?? string.Empty;
                        
                        cards.button.CommandParameter = "GoPro";
                        break;
                    case CardResourceTypeEnum.PromotionCardModel:
                        // The button text follows the same paywall choice as the image and header,
                        // with a translated fallback when the chosen text is null.
                        var btnText = isSpecialPaywall ? card.SpecialButtonText : card.ButtonText;
                        cards.button.Title = btnText ?? Translate.Text("StartYourFreeTrial");
                        cards.button.CommandParameter = "GoPromo";
                        break;
                    default:
                        break;
                }
            }
            else
            {
                cards.button.Title = Translate.Text("GoTo");
                cards.button.CommandParameter = "GoPro";
            }
        }
        catch (Exception ex)
        {
            // A failure is reported to App Center Crashes and logged. Properties already assigned
            // before the exception keep their new values.
            Crashes.TrackError(ex);
            
            LocalEnv.Instance.Log.Error("Error in CompromiseCards.CardPropertyChanged: " + ex.Message, null,
                @"C:\Users\builduser\agent\_work\3\s\velvivan\velvivan\Controls\Cards\Compromise\Cards.cs", 216);
        }
    }

    /// <summary>
    /// Promotion cards use the paywall-specific PromotionText, a larger regular style and a light
    /// colour. Other types use card.Title in a condensed semibold style and a dark grey. A null
    /// text becomes empty.
    /// </summary>
    private static void SetTitle(Cards control, CardModel card, bool isPromotionCard, bool isSpecialPaywall)
    {
        var promotionText = isSpecialPaywall ? card.SpecialPromotionText : card.PromotionText;
        control.title.Text = (isPromotionCard ? promotionText : card.Title) ?? string.Empty;
        control.title.Style = isPromotionCard
            ? ResourcesUtils.GetStyleByKey("DisplayMRegular")
            : ResourcesUtils.GetStyleByKey("DisplaySSemiboldCondensed");
        control.title.TextColor = isPromotionCard
            ? ResourcesUtils.GetColorByKey("BaseLight")
            : ResourcesUtils.GetColorByKey("Gray900");
    }
}
