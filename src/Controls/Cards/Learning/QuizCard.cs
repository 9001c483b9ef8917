/*
 * Shows a quiz card: the post's image dimmed behind a header, a block with category badge, title
 * and a duration/author row, and a button. The constructor nests the inherited grids and hides the
 * card. CardPropertyChanged reveals the card only for QuizCardModel and fills each part from the
 * model's Post, deciding part by part whether to show it. The Command property's inline change
 * callback hands the command to the button.
 */
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using i18n = velvivan.Libraries.i18n;
using Session = velvivan.Libraries.Session;
using velvivan.Models.Cards;
using velvivan.Utils;
using Button = velvivan.Views.Templates.Buttons.DefaultTemplate;
using Category = velvivan.Views.Templates.Badges.SkeletonTemplate;
using Header = velvivan.Controls.Cards.CardHeaderTemplate;
using Duration = velvivan.Views.Templates.Base.DurationAndOwnerTemplate;

namespace velvivan.Controls.Cards.Learning;

public class QuizCard : LearningBase
{
    public QuizCard()
    {
        // Base
        _gridBase = [];
        
        // Content
        _gridContent = new Grid()
        {
            Margin = 24,
            RowDefinitions =
                [
                    new() { Height = GridLength.Auto },
                    new() { Height = GridLength.Star },
                    new() { Height = GridLength.Auto }
                ],
            RowSpacing = 16,
            VerticalOptions = LayoutOptions.Fill
        };

        // Workflow
        image.Aspect = Aspect.AspectFill;
        // With 0.8 opacity, the card's BaseDark background, set at the end of the constructor,
        // shows faintly through the photo.
        image.Opacity = 0.8;
        header.Theme = Header.ThemeMode.Dark;
        header.Margin = 0;
        title.Style = ResourcesUtils.GetStyleByKey("DisplayLSemiboldCondensed");
        title.TextColor = ResourcesUtils.GetColorByKey("BaseLight");
        button.Theme = Button.ThemeMode.Light;
        category.Theme = Category.ThemeMode.Dark;
        duration.Theme = Duration.ThemeMode.Dark;
        author.Theme = Duration.ThemeMode.Dark;

        // Grid configuration
        gridDurationAndAuthor.Add(duration, 0, 0);
        gridDurationAndAuthor.Add(author, 1, 0);
        gridInformation.Add(category, 0, 0);
        gridInformation.Add(title, 0, 1);
        gridInformation.Add(gridDurationAndAuthor, 0, 2);
        // Header and button take the Auto rows at top and bottom, and gridInformation takes the
        // Star row in between.
        _gridContent.Add(header, 0, 0);
        _gridContent.Add(gridInformation, 0, 1);
        _gridContent.Add(button, 0, 2);
        // Both children share cell 0,0, so the content, added second, draws over the image.
        _gridBase.Add(image, 0, 0);
        _gridBase.Add(_gridContent, 0, 0);

        // Configuration
        IsVisible = false;
        BackgroundColor = ResourcesUtils.GetColorByKey("BaseDark");
        // The card stays hidden via IsVisible = false until CardPropertyChanged accepts a quiz
        // model.
        Content = _gridBase;
    }
    #region Attributes
    private readonly Grid _gridBase;
    private readonly Grid _gridContent;
    #endregion

    #region Properties
    /// <summary>
    /// Equal models are not stored again; the property binds TwoWay by default.
    /// </summary>
    public CardModel Card
    {
        get => (CardModel)GetValue(CardProperty);
        set
        {
            if (object.Equals(Card, value)) return;
            SetValue(CardProperty, value);
            OnPropertyChanged(nameof(Card));
        }
    }
    public DelegateCommand Command
    {
        get => (DelegateCommand)GetValue(CommandProperty);
        set
        {
            if (object.Equals(Command, value)) return;
            SetValue(CommandProperty, value);
            OnPropertyChanged(nameof(Command));
        }
    }
    #endregion

    #region Properties: Bindable
    public static readonly BindableProperty CardProperty =
        BindableProperty.Create(
            propertyName: nameof(Card),
            returnType: typeof(CardModel),
            declaringType: typeof(QuizCard),
            coerceValue: null,
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: CardPropertyChanged);

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(
            propertyName: nameof(Command),
            returnType: typeof(DelegateCommand),
            declaringType: typeof(QuizCard),
            coerceValue: null,
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                // A null or non-DelegateCommand value returns early, so the button keeps its
                // previous command.
                if (bindable is not QuizCard card || newValue is not DelegateCommand command)
                    return;

                card.button.Command = command;
            });
    #endregion

    #region Methods: Bindable
    private static void CardPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Null or non-CardModel values are ignored and leave the last shown state.
        if (bindable is not QuizCard card || newValue is not CardModel cardModel)
            return;

        try
        {
            // Other card types hide the card and leave its fields unchanged.
            if (cardModel.EnumResourceType != Constants.Enums.CardResourceTypeEnum.QuizCardModel)
            {
                card.IsVisible = false;
                return;
            }
            
            card.IsVisible = true;
            card.image.Source = cardModel.Post?.Image ?? string.Empty;
            card.header.Title = cardModel.Type?.Title ?? string.Empty;
            card.header.DarkIcon = cardModel.Type?.DarkIcon ?? string.Empty;
            card.header.LightIcon = cardModel.Type?.LightIcon ?? string.Empty;
            var post = cardModel.Post;
            var postCategory = cardModel.Post?.Category;
            // Without a category, the badge is hidden, its icon and text are empty, and the
            // skeleton background falls back to the literal #000000 string.
            card.category.IsVisible = postCategory != null;
            card.category.IconImage = postCategory?.Icon ?? string.Empty;
            card.category.SkeletonIconBackgroundColor = postCategory is null ? "#000000" : postCategory.PrimaryColor;
            card.category.Text = postCategory?.Name ?? string.Empty;
            card.title.Text = post?.Title ?? string.Empty;
            var owner = post?.Owner;
            var type = post?.Type;
            // Duration and author are shown independently: for a post with Duration "5 min" and no
            // Owner, the duration shows and the author is hidden with empty text and image.
            card.duration.IsVisible = post?.Duration != null;
            card.author.IsVisible = owner?.FirstName != null;
            // When the post has no Type, the duration icon falls back to PostTypeEnum.Quiz.
            card.duration.IconType = type ?? Constants.Enums.PostTypeEnum.Quiz;
            card.duration.Text = post?.Duration ?? string.Empty;
            card.author.OwnerImage = owner?.Avatar?.Image ?? string.Empty;
            card.author.Text = owner?.FirstName ?? string.Empty;
            card.button.Title = i18n.Translate.Text("DoTest");
        }
        catch (Exception exception)
        {
            // Parts set before an exception keep their values; the error goes to App Center and
            // the session log and is not rethrown.
            Crashes.TrackError(exception);
            Session.LocalEnv.Instance.Log.Error(
                $"Error in {nameof(QuizCard)}.{nameof(CardPropertyChanged)}: {exception.Message}");
        }
    }
    #endregion
}
