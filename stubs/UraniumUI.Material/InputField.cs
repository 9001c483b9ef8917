// Stand-in for UraniumUI.Material's InputField: the titled, bordered frame a TextField puts its Entry in, with validations and attachments.
using System.Collections.ObjectModel;
using InputKit.Shared.Validations;

namespace UraniumUI.Material.Controls;

public class InputField : ContentView
{
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(InputField));

    public static readonly BindableProperty TitleColorProperty = BindableProperty.Create(nameof(TitleColor), typeof(Color), typeof(InputField));

    public static readonly BindableProperty AccentColorProperty = BindableProperty.Create(nameof(AccentColor), typeof(Color), typeof(InputField));

    /// <summary>
    /// AccentColor, BorderColor and CornerRadius are only stored here. The library's field draws
    /// its outline and focus highlight with them, but this one draws no border.
    /// </summary>
    public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(InputField));

    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(InputField), 0d);

    protected readonly Grid Root = new() { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) }, RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) } };

    readonly HorizontalStackLayout _attachments = new();

    public InputField()
    {
        var title = new Label();
        title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
        title.SetBinding(Label.TextColorProperty, new Binding(nameof(TitleColor), source: this));
        Root.Add(title, 0, 0);
        Root.Add(_attachments, 1, 1);
        Attachments.CollectionChanged += (_, e) =>
        {
            foreach (View view in e.NewItems ?? Array.Empty<View>())
                _attachments.Add(view);
            foreach (View view in e.OldItems ?? Array.Empty<View>())
                _attachments.Remove(view);
        };
        Content = Root;
    }

    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

    public Color TitleColor { get => (Color)GetValue(TitleColorProperty); set => SetValue(TitleColorProperty, value); }

    public Color AccentColor { get => (Color)GetValue(AccentColorProperty); set => SetValue(AccentColorProperty, value); }

    public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }

    public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

    /// <summary>
    /// Nothing in this class runs these rules or shows a message, unlike the library's field, which
    /// checks them and shows errors under the input.
    /// </summary>
    public IList<IValidation> Validations { get; } = new List<IValidation>();

    public ObservableCollection<View> Attachments { get; } = new();
}
