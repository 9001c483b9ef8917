using velvivan.Utils;
using velvivan.Views.Templates.Badges;
using velvivan.Views.Templates.Base;
using velvivan.Views.Templates.Buttons;

namespace velvivan.Controls.Cards.Learning;

/// <summary>
/// Base of the learning feed cards. Like CardBase it builds the parts and leaves Content to the
/// derived card, which places them in gridInformation (category, title, duration and author rows)
/// and gridDurationAndAuthor (duration and author side by side).
/// </summary>
public abstract class LearningBase : ContentView
{
    protected readonly CardHeaderTemplate header;

    protected readonly Image image;
    protected readonly Label title;

    protected readonly DefaultTemplate button;

    protected readonly SkeletonTemplate category;
    protected readonly DurationAndOwnerTemplate duration;
    protected readonly DurationAndOwnerTemplate author;

    protected readonly Grid gridInformation;
    protected readonly Grid gridDurationAndAuthor;

    protected LearningBase()
    {
        header = new CardHeaderTemplate
        {
            Theme = CardHeaderTemplate.ThemeMode.Light,
            VerticalOptions = LayoutOptions.Start
        };

        image = new Image
        {
            Aspect = Aspect.AspectFit,
            VerticalOptions = LayoutOptions.Fill
        };

        title = new Label
        {
            Style = ResourcesUtils.GetStyleByKey("DisplayMSemiboldCondensed"),
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center
        };

        button = new DefaultTemplate
        {
            HorizontalOptions = LayoutOptions.Center,
            Theme = DefaultTemplate.ThemeMode.Dark,
            VerticalOptions = LayoutOptions.End
        };

        category = new SkeletonTemplate
        {
            HorizontalOptions = LayoutOptions.Center
        };

        duration = new DurationAndOwnerTemplate();
        author = new DurationAndOwnerTemplate();

        gridInformation = new Grid
        {
            RowDefinitions =
            [
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto }
            ],
            RowSpacing = 16,
            VerticalOptions = LayoutOptions.Center
        };

        gridDurationAndAuthor = new Grid
        {
            ColumnDefinitions =
            [
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto }
            ],
            ColumnSpacing = 8,
            HorizontalOptions = LayoutOptions.Center
        };
    }
}
