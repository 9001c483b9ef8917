/*
 * Defines a templated milestone icon whose appearance is driven by bindable properties:
 * availability, a map state, a primary colour, a progress value and a command with its parameter.
 * Each CLR setter returns early when the value is unchanged, then stores it and raises a change
 * notification. Changing State runs a static callback that derives IsAvailable from the new state,
 * so State should be set rather than IsAvailable when both are bound. Dispose releases only the
 * command reference.
 */
using System.Windows.Input;

namespace velvivan.Views.Templates.Milestones;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class StatusIconTemplate : TemplatedView, IDisposable
{
    /// <summary>
    /// OnStatePropertyChanged treats NoAvailable and NewLevels as unavailable, and InProgress and
    /// Completed as available.
    /// </summary>
    public enum MapState
    {

        InProgress,
        NoAvailable,
        Completed,
        NewLevels,
    }



    /// <summary>
    /// Defaults to true, which agrees with the default State of InProgress before any state change
    /// runs the callback.
    /// </summary>
    public static readonly BindableProperty IsAvailableProperty = BindableProperty.Create(nameof(IsAvailable), typeof(bool), typeof(StatusIconTemplate), true, BindingMode.TwoWay);
    public bool IsAvailable
    {
        get => (bool)GetValue(IsAvailableProperty);
        set
        {
            if (IsAvailable == value)
                return;

            SetValue(IsAvailableProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The callback fires whenever the stored value changes, including through bindings that call
    /// SetValue directly and skip this setter.
    /// </summary>
    public static readonly BindableProperty StateProperty = BindableProperty.Create(nameof(State), typeof(MapState), typeof(StatusIconTemplate), MapState.InProgress, BindingMode.TwoWay, propertyChanged: OnStatePropertyChanged);
    public MapState State
    {
        get => (MapState)GetValue(StateProperty);
        set
        {
            if (State == value)
                return;

            SetValue(StateProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty PrimaryColorProperty =BindableProperty.Create(nameof(PrimaryColor), typeof(Color), typeof(StatusIconTemplate), Color.FromArgb("#FFD755"), BindingMode.TwoWay);
    public Color PrimaryColor
    {
        get => (Color)GetValue(PrimaryColorProperty);
        set
        {
            if (Equals(PrimaryColor, value))
                return;

            SetValue(PrimaryColorProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// No clamping is done here, so any float, including negatives or values above one, is stored
    /// as given.
    /// </summary>
    public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(float), typeof(StatusIconTemplate), 0.0f, BindingMode.TwoWay);
    public float Progress
    {
        get => (float)GetValue(ProgressProperty);
        set
        {
            if (Progress == value)
                return;

            SetValue(ProgressProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(StatusIconTemplate), default(ICommand), BindingMode.TwoWay);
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

    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(StatusIconTemplate), default(object), BindingMode.TwoWay);
    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set
        {
            if (Equals(CommandParameter, value))
                return;

            SetValue(CommandParameterProperty, value);
            OnPropertyChanged();
        }
    }


    public StatusIconTemplate()
    {
        InitializeComponent();
    }

    /// <summary>
    /// For example, setting State to NewLevels sets IsAvailable to false, and later setting it to
    /// Completed sets IsAvailable back to true.
    /// </summary>
    private static void OnStatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        StatusIconTemplate statusIconTemplate = (StatusIconTemplate)bindable;

        if ((MapState)newValue == MapState.NoAvailable || (MapState)newValue == MapState.NewLevels)
        {
            statusIconTemplate.IsAvailable = false;
        }
        else
        {
            statusIconTemplate.IsAvailable = true;
        }
    }

    /// <summary>
    /// Clears only Command, dropping the reference to the bound command, while the other properties
    /// keep their values.
    /// </summary>
    public void Dispose()
    {
        Command = null;
    }
}
