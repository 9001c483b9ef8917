/*
 * Builds a card for movie and TV show card models: a dimmed image with the header in the upper
 * area, a curve shape drawn over it, and a light panel below holding the title, subtitle and
 * inherited button. The card starts hidden. Setting Card runs CardPropertyChanged, which hides the
 * card for other or missing resource types. Otherwise it fills in the header, image, title and
 * button label, and sets a formatted author subtitle only when an author name is present. Setting
 * Command passes the command to the button.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Prism.Commands;
using velvivan.Constants.Enums;
using velvivan.Controls.Decorators;
using velvivan.Libraries.i18n;
using velvivan.Libraries.Session;
using velvivan.Models.Cards;
using velvivan.Utils;

namespace velvivan.Controls.Cards.Inspiration;

public class MovieCard : CardBase
{
    /// <summary>
    /// Resource types this card renders; any other type hides the card.
    /// </summary>
    private readonly List<CardResourceTypeEnum> _movieCards;
    private readonly Grid _gridBase;
    private readonly Grid _gridContent;
    private readonly Grid _gridInformation;

    public static readonly BindableProperty CardProperty = BindableProperty.Create(
        nameof(Card),
        typeof(CardModel),
        typeof(MovieCard),
        default(CardModel),
        BindingMode.TwoWay,
        propertyChanged: CardPropertyChanged
    );

    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
        nameof(Command),
        typeof(DelegateCommand),
        typeof(MovieCard),
        default(DelegateCommand),
        BindingMode.TwoWay,
        propertyChanged: CommandPropertyChanged
    );

    public MovieCard()
    {
        _movieCards = new List<CardResourceTypeEnum>
        {
            CardResourceTypeEnum.MovieCardModel,
            CardResourceTypeEnum.TvShowCardModel
        };

        // The two star rows split the height 5:6; for example, 440 units of height give 200 to the
        // image row and 240 to the content row.
        _gridBase = new Grid
        {
            RowDefinitions = new RowDefinitionCollection
            {
                new() { Height = new GridLength(5, GridUnitType.Star) },
                new() { Height = new GridLength(6, GridUnitType.Star) },
            },
            RowSpacing = 0,
            VerticalOptions = LayoutOptions.Fill,
            HorizontalOptions = LayoutOptions.Fill,
            BackgroundColor = ResourcesUtils.GetColorByKey("BaseDark")
        };

        // The information block fills the available height and the button sits below it at its
        // natural height, inside a padding of 24.
        _gridContent = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = GridLength.Auto }
            },
            Padding = 24,
            BackgroundColor = ResourcesUtils.GetColorByKey("BaseLight"),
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

        // Image Customize
        image.Opacity = 0.8;
        image.Aspect = Aspect.AspectFill;
        image.VerticalOptions = LayoutOptions.Fill;

        // Header customize
        header.Theme = CardHeaderTemplate.ThemeMode.Dark;
        header.Margin = new Thickness(24, 24, 24, 0);

        // Title customize
        title.Style = ResourcesUtils.GetStyleByKey("DisplayMSemiboldCondensed");

        //CardFormat Customized
        _gridInformation.Add(title);
        // The title sits at row 0 and the subtitle at column 0, row 1.
        _gridInformation.Add(subtitle, 0, 1);

        // Main grid format
        _gridContent.Add(_gridInformation);
        _gridContent.Add(button, 0, 1);
        // The image, header and curve shape all land in row 0 in this order, so each later one
        // draws over the earlier ones; only the content grid goes in row 1.
        _gridBase.Add(image, 0, 0);
        _gridBase.Add(header);
        _gridBase.Add(new BottomCurveShape());
        _gridBase.Add(_gridContent, 0, 1);

        // Stays hidden until a Card with a movie or TV show type is set.
        IsVisible = false;
        Content = _gridBase;
    }

    public CardModel Card
    {
        get => (CardModel)GetValue(CardProperty);
        set
        {
            // An equal value returns early, so neither the callback nor the extra PropertyChanged
            // notification for Card is raised.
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

    private static void CardPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null Card returns early, leaving the previous contents and visibility unchanged.
        if (bindable is not MovieCard self || newValue is not CardModel card) return;
        try
        {
            if (card.EnumResourceType == null || !self._movieCards.Contains(card.EnumResourceType.Value))
            {
                self.IsVisible = false;
                return;
            }

            self.IsVisible = true;
            self.header.Title = card.Type?.Title ?? string.Empty;
            self.header.LightIcon = card.Type?.LightIcon ?? string.Empty;
            self.header.DarkIcon = card.Type?.DarkIcon ?? string.Empty;

            // This card reads the image from the card model's own Image field rather than from its
            // background.
            self.image.Source = card.Image ?? string.Empty;
            self.title.Text = card.Title;
            self.button.Title = Translate.Text("SeeRecommendation");

            // With no author name the method returns before touching the subtitle, so the subtitle
            // keeps whatever text it already had.
            if (string.IsNullOrEmpty(card.AuthorName))
                return;

            // The translated OfName text is used as a format string with the author name as its
            // argument.
            self.subtitle.Text = string.Format(Translate.Text("OfName"), card.AuthorName);
        }
        catch (Exception ex)
        {
            // The error is reported and logged but not rethrown, so a failure partway leaves the
            // card visible with only some fields updated.
            Crashes.TrackError(ex);
            LocalEnv.Instance.Log.Error($"Error setting the movie card: {ex.Message}");
        }
    }

    private static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null or non-DelegateCommand value leaves the button's previous command in place.
        if (bindable is not MovieCard self || newValue is not DelegateCommand command) return;
        self.button.Command = command;
    }
}
