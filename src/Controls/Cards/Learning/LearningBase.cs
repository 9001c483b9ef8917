using velvivan.Views.Templates.Badges;
using velvivan.Views.Templates.Base;

namespace velvivan.Controls.Cards.Learning;

/// <summary>
/// Base of the learning feed cards: CardBase's parts, plus the category, duration and author that
/// the derived card places in gridInformation (category, title, duration and author rows) and
/// gridDurationAndAuthor (duration and author side by side).
/// </summary>
public abstract class LearningBase : CardBase
{
    protected readonly SkeletonTemplate category;
    protected readonly DurationAndOwnerTemplate duration;
    protected readonly DurationAndOwnerTemplate author;

    protected readonly Grid gridInformation;
    protected readonly Grid gridDurationAndAuthor;

    protected LearningBase()
    {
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
