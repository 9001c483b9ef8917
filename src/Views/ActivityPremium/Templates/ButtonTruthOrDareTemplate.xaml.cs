/*
 * A templated button view that exposes a background image, an icon, a label text, a command and a
 * TopicPremium value as bindable properties for its XAML template to bind to. Each property setter
 * skips values equal to the current one, then stores the new value with SetValue and raises
 * OnPropertyChanged.
 */
using System.Windows.Input;
using velvivan.Models.ActivitiesTopic;

namespace velvivan.Views.ActivityPremium.Templates;

public partial class ButtonTruthOrDareTemplate : TemplatedView
{
    /// <summary>
    /// The default is null and the default binding mode is TwoWay, so a binding that gives no mode
    /// also writes changes back to its source.
    /// </summary>
    public static readonly BindableProperty BackgroundImageProperty = BindableProperty.Create(
        nameof(BackgroundImage), typeof(string), typeof(ButtonTruthOrDareTemplate), null, BindingMode.TwoWay);

    public string BackgroundImage
    {
        get => (string)GetValue(BackgroundImageProperty);
        set
        {
            // Ordinal comparison is case-sensitive, so "a" and "A" count as different values.
            // Bindings call SetValue directly, so this guard applies only to code that assigns
            // through the property.
            if (string.Equals(BackgroundImage, value, StringComparison.Ordinal))
            {
                return;
            }
            SetValue(BackgroundImageProperty, value);
            OnPropertyChanged(nameof(BackgroundImage));
        }
    }

    public static readonly BindableProperty IconProperty = BindableProperty.Create(
        nameof(Icon), typeof(string), typeof(ButtonTruthOrDareTemplate), null, BindingMode.TwoWay);

    public string Icon
    {
        get => (string)GetValue(IconProperty);
        set
        {
            if (string.Equals(Icon, value, StringComparison.Ordinal))
            {
                return;
            }
            SetValue(IconProperty, value);
            OnPropertyChanged(nameof(Icon));
        }
    }

    public static readonly BindableProperty NameItemProperty = BindableProperty.Create(
        nameof(NameItem), typeof(string), typeof(ButtonTruthOrDareTemplate), null, BindingMode.TwoWay);

    public string NameItem
    {
        get => (string)GetValue(NameItemProperty);
        set
        {
            if (string.Equals(NameItem, value, StringComparison.Ordinal))
            {
                return;
            }
            SetValue(NameItemProperty, value);
            OnPropertyChanged(nameof(NameItem));
        }
    }

    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
        nameof(Command), typeof(ICommand), typeof(ButtonTruthOrDareTemplate), default(ICommand), BindingMode.TwoWay);

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set
        {
            // The static object.Equals treats two nulls as equal and otherwise calls the instance
            // Equals, which for most commands is reference equality.
            if (Equals(Command, value))
            {
                return;
            }
            SetValue(CommandProperty, value);
            OnPropertyChanged(nameof(Command));
        }
    }

    public static readonly BindableProperty TopicPremiumProperty = BindableProperty.Create(
        nameof(TopicPremium), typeof(TopicPremium), typeof(ButtonTruthOrDareTemplate), default(TopicPremium), BindingMode.TwoWay);

    public TopicPremium TopicPremium
    {
        get => (TopicPremium)GetValue(TopicPremiumProperty);
        set
        {
            // Whether two topics count as equal depends on how TopicPremium defines Equals.
            if (Equals(TopicPremium, value))
            {
                return;
            }
            SetValue(TopicPremiumProperty, value);
            OnPropertyChanged(nameof(TopicPremium));
        }
    }

    /// <summary>
    /// InitializeComponent loads the companion XAML, which defines the template's content.
    /// </summary>
    public ButtonTruthOrDareTemplate() => InitializeComponent();
}
