/*
 * A reusable two-line button view. It exposes five bindable properties whose change callbacks copy
 * each new value onto the child elements TitleView, SubtitleView and ButtonBase. The title and
 * subtitle go to the labels, the command and its parameter go to ButtonBase, and the enable flag
 * sets both the enabled state and a colour scheme taken from resource keys. Each callback ignores
 * a value of the wrong type, so setting a property back to null leaves the child showing its
 * previous value.
 */
using System.Windows.Input;
using UraniumUI.Material.Controls;
using velvivan.Utils;

namespace velvivan.Views.Templates.Buttons;

public partial class TwoLineTemplate : ContentView, IDisposable
{

    public static readonly BindableProperty TitleTextProperty =
    BindableProperty.Create(
        nameof(TitleText), typeof(string), typeof(TwoLineTemplate),
        propertyChanged: OnTitleChanged
    );

    public static readonly BindableProperty SubtitleProperty =
    BindableProperty.Create(
        nameof(Subtitle), typeof(string), typeof(TwoLineTemplate),
        propertyChanged: OnSubtitleChanged
    );

    /// <summary>
    /// The default is false, and a change callback runs only when the value actually changes. So
    /// the disabled colours below are applied only after the flag has been set to true and then
    /// back to false.
    /// </summary>
    public static readonly BindableProperty IsEnabledButtonProperty =
    BindableProperty.Create(
        nameof(IsEnabledButton), typeof(bool), typeof(TwoLineTemplate), false,
        propertyChanged: OnIsEnabledButtonChanged
    );
    public static readonly BindableProperty CommandProperty =
    BindableProperty.Create(
        nameof(Command), typeof(ICommand), typeof(TwoLineTemplate),
        propertyChanged: OnCommandChanged
    );
    public static readonly BindableProperty CommandParameterProperty =
    BindableProperty.Create(
        nameof(CommandParameter), typeof(object), typeof(TwoLineTemplate),
        propertyChanged: OnCommandParameterChanged
    );


    public string TitleText
    {
        get => (string)GetValue(TitleTextProperty);
        set
        {
            // A XAML binding writes through SetValue, not through this setter, so the equality
            // check and the extra notification run only for assignments made in code. The child
            // elements are updated by the static callbacks in both cases.
            if (TitleText == value)
                return;
            SetValue(TitleTextProperty, value);
            OnPropertyChanged();
        }
    }

    public string Subtitle
    {
        get => (string)GetValue(SubtitleProperty);
        set
        {
            if (Subtitle == value)
                return;
            SetValue(SubtitleProperty, value);
            OnPropertyChanged();
        }
    }
    public bool IsEnabledButton
    {
        get => (bool)GetValue(IsEnabledButtonProperty);
        set
        {
            if (IsEnabledButton == value)
                return;
            SetValue(IsEnabledButtonProperty, value);
            OnPropertyChanged();
        }
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set
        {
            if (Equals(Command, value))
                return;
            SetValue(CommandProperty, value);
            OnPropertyChanged();
        }
    }
    public object CommandParameter
    {
        get => (object)GetValue(CommandParameterProperty);
        set
        {
            if (Equals(CommandParameter, value))
                return;
            SetValue(CommandParameterProperty, value);
            OnPropertyChanged();
        }
    }
    public TwoLineTemplate()
    {
        InitializeComponent();

    }

    private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // The pattern check also rejects null, so clearing the title keeps the old text in
        // TitleView.
        if (bindable is not TwoLineTemplate view || newValue is not string strValue)
            return;

        view.TitleView.Text = strValue;
    }
    private static void OnSubtitleChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not TwoLineTemplate view || newValue is not string strValue)
            return;

        view.SubtitleView.Text = strValue;
        // Any string, even an empty one, makes the subtitle line visible, and nothing in this
        // class hides it again.
        view.SubtitleView.IsVisible = true;
    }

    private static void OnIsEnabledButtonChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not TwoLineTemplate view || newValue is not bool boolValue)
            return;
        
        // For example, true gives BaseDark for the background and stroke with BaseLight title
        // text, while false gives Gray200 for the background and stroke with Gray400 text.
        if (boolValue)
        {
            view.ButtonBase.IsEnabled = boolValue;
            view.ButtonBase.BackgroundColor = ResourcesUtils.GetColorByKey("BaseDark");
            view.ButtonBase.Stroke = ResourcesUtils.GetColorByKey("BaseDark");
            view.TitleView.TextColor = ResourcesUtils.GetColorByKey("BaseLight");
        }
           
        else
        {
            view.ButtonBase.IsEnabled = boolValue;
            view.ButtonBase.BackgroundColor = ResourcesUtils.GetColorByKey("Gray200");
            view.ButtonBase.Stroke = ResourcesUtils.GetColorByKey("Gray200");
            view.TitleView.TextColor = ResourcesUtils.GetColorByKey("Gray400");
        }
    }
    private static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null command fails the ICommand pattern, so ButtonBase keeps the command it was last
        // given.
        if (bindable is not TwoLineTemplate view || newValue is not ICommand cmdValue)
            return;

        view.ButtonBase.TappedCommand = cmdValue;
    }
    private static void OnCommandParameterChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null parameter is skipped, so ButtonBase keeps its previous parameter.
        if (bindable is not TwoLineTemplate view || (newValue is null))
            return;

        view.ButtonBase.CommandParameter = newValue;
    }

    public void Dispose()
    {
        // This only sets the bindable property to null. Because of the callback's type check,
        // ButtonBase.TappedCommand is not reassigned.
        Command = null;
    }
}
