/*
 * Builds a card that shows idea, quote and dictionary card models over a dimmed, full-bleed
 * background image. The constructor nests the inherited title and subtitle in an information grid,
 * puts the header, that grid and the inherited button into a three-row content grid, and layers
 * that grid over the image in a base grid. The card starts hidden. Setting Card runs
 * CardPropertyChanged, which hides the card for any other or missing resource type; otherwise it
 * fills in the background, image and header, then sets texts, styles and button visibility for
 * each type. Setting Command passes the command to the button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Prism.Commands;
using velvivan.Constants.Enums;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Session;
using velvivan.Models.Cards;
using velvivan.Utils;

namespace velvivan.Controls.Cards.Inspiration;

public class MessageCard : CardBase
{
    /// <summary>
    /// Resource types this card renders; CardPropertyChanged hides the card for any type not in
    /// this list.
    /// </summary>
    private readonly List<CardResourceTypeEnum> _messageCards;
    private readonly Grid _gridBase;
    private readonly Grid _gridContent;
    private readonly Grid _gridInformation;


    public static readonly BindableProperty CardProperty =
        BindableProperty.Create(
            nameof(Card),
            typeof(CardModel),
            typeof(MessageCard),
            default(CardModel),
            BindingMode.TwoWay,
            propertyChanged: CardPropertyChanged
        );

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(
            nameof(Command),
            typeof(DelegateCommand),
            typeof(MessageCard),
            default(DelegateCommand),
            BindingMode.TwoWay,
            propertyChanged: CommandPropertyChanged
        );

    public MessageCard()
    {
        _messageCards = new List<CardResourceTypeEnum>
        {
            CardResourceTypeEnum.IdeaCardModel,
            CardResourceTypeEnum.QuoteCardModel,
            CardResourceTypeEnum.DictionaryCardModel
        };

        _gridBase = new Grid();
        // Row 0 holds the header at its natural height, row 1 gives the information block all
        // remaining height, and row 2 holds the button at its natural height.
        _gridContent = new Grid
        {
            RowDefinitions = new RowDefinitionCollection
            {
                new() { Height = GridLength.Auto },
                new() { Height = GridLength.Star },
                new() { Height = GridLength.Auto },
            },
            RowSpacing = 16,
            Margin = 24,
            VerticalOptions = LayoutOptions.Fill
        };
        _gridInformation = new Grid
        {
            RowDefinitions = new RowDefinitionCollection
            {
                new() { Height = GridLength.Auto },
                new() { Height = GridLength.Auto },
            },
            RowSpacing = 0,
            VerticalOptions = LayoutOptions.Center
        };

        // Image Customization
        image.Aspect = Aspect.AspectFill;
        // An opacity below 1 lets the base grid's background color show through the image.
        image.Opacity = 0.8;

        // Header customization
        header.Margin = 0;
        header.Theme = CardHeaderTemplate.ThemeMode.Light;

        // Button customization
        button.IsVisible = false;

        // Add with no row or column places the title at row 0; the subtitle goes to column 0, row
        // 1.
        _gridInformation.Add(title);
        _gridInformation.Add(subtitle, 0, 1);

        _gridContent.Add(header);
        _gridContent.Add(_gridInformation, 0, 1);
        _gridContent.Add(button, 0, 2);

        // The image is added before the content grid and both share the single cell, so the
        // content draws on top of the image.
        _gridBase.Add(image);
        _gridBase.Add(_gridContent);

        // Stays hidden until a Card with a supported resource type is set.
        IsVisible = false;
        Content = _gridBase;
    }

    public CardModel Card
    {
        get => (CardModel)GetValue(CardProperty);
        set
        {
            // An equal value returns early, so neither the property-changed callback nor the extra
            // PropertyChanged notification for Card is raised.
            if (Equals(Card, value)) return;
            SetValue(CardProperty, value);
            OnPropertyChanged();
        }
    }

    public DelegateCommand Command
    {
        get => (DelegateCommand)GetValue(CommandProperty);
        set
        {
            if (Equals(Command, value)) return;
            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }

    private static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null or non-DelegateCommand value returns early and leaves the button's previous
        // command in place.
        if (bindable is not MessageCard self || newValue is not DelegateCommand command) return;
        self.button.Command = command;
    }

    private static void CardPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null Card returns early, so the card keeps its previous contents and visibility.
        if (bindable is not MessageCard self || newValue is not CardModel card) return;
        try
        {
            if (card.EnumResourceType == null || !self._messageCards.Contains(card.EnumResourceType.Value))
            {
                self.IsVisible = false;
                return;
            }

            self.IsVisible = true;

            // A missing background or color falls back to the BaseDark resource. Otherwise the
            // color string is parsed with Color.FromArgb.
            self._gridBase.BackgroundColor = card.Background?.Color == null
                ? ResourcesUtils.GetColorByKey("BaseDark")
                : Color.FromArgb(card.Background.Color);
            self.image.Source = card.Background?.Image ?? string.Empty;
            self.header.Title = card.Type?.Title ?? string.Empty;
            self.header.DarkIcon = card.Type?.DarkIcon ?? string.Empty;
            self.header.LightIcon = card.Type?.LightIcon ?? string.Empty;
            // This default is changed by the switch below, which hides the button for idea and
            // quote cards.
            self.button.IsVisible = true;

            // Idea cards show title and content. Quote cards show the plain content and author.
            // Dictionary cards show a translated fixed heading, with the card title as a larger
            // subtitle, and a labeled button. For dictionary cards the styles are swapped so the
            // subtitle is the larger text.
            switch (card.EnumResourceType)
            {
                case CardResourceTypeEnum.IdeaCardModel:
                    self.title.Text = card.Title;
                    self.subtitle.Text = card.Content;
                    self.title.Style = ResourcesUtils.GetStyleByKey("DisplayMSemiboldCondensed");
                    self.subtitle.Style = ResourcesUtils.GetStyleByKey("DisplaySLightCondensed");
                    self.button.IsVisible = false;
                    break;
                case CardResourceTypeEnum.QuoteCardModel:
                    self.title.Text = card.PlainContent;
                    self.subtitle.Text = card.AuthorName;
                    self.title.Style = ResourcesUtils.GetStyleByKey("DisplayMSemiboldCondensed");
                    self.subtitle.Style = ResourcesUtils.GetStyleByKey("DisplaySLightCondensed");
                    self.button.IsVisible = false;
                    break;
                case CardResourceTypeEnum.DictionaryCardModel:
                    self.title.Text = Translate.Text("VelvivanTermDay");
                    self.subtitle.Text = card.Title;
                    self.title.Style = ResourcesUtils.GetStyleByKey("DisplaySLightCondensed");
                    self.subtitle.Style = ResourcesUtils.GetStyleByKey("DisplayLSemiboldCondensed");
                    self.button.Title = Translate.Text("WhatIsButton");
                    self.button.IsVisible = true;
                    break;
            }
        }
        catch (Exception ex)
        {
            // The error is reported and logged but not rethrown. A failure partway through leaves
            // the card visible with only some fields updated.
            Crashes.TrackError(ex);
            LocalEnv.Instance.Log.Error($"Error in MessageCard.CardPropertyChanged: {ex.Message}");
        }
    }
}
