/*
 * Drives the toast from IsOpen alone: IsOpenChanged copies the value into IsVisible and, on open,
 * starts a one-shot timer that is created once per instance and kept in _timer. The tick writes
 * IsOpen back to false, which runs IsOpenChanged again and takes the closing branch.
 */
namespace velvivan.Views.Base.Templates;

/// <summary>
/// Toast at the top of a PageBase: shown while IsOpen is true, and closed again (IsOpen set to false,
/// which the page's TwoWay binding hands back to the view model) after OpenTime on the dispatcher's
/// timer.
/// </summary>
public partial class SnackBar : TemplatedView
{
    private static readonly TimeSpan OpenTime = TimeSpan.FromSeconds(3);

    public static readonly BindableProperty ImageProperty = BindableProperty.Create(
        nameof(Image), typeof(string), typeof(SnackBar), null, BindingMode.TwoWay);

    public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(
        nameof(IsOpen), typeof(bool), typeof(SnackBar), false, BindingMode.TwoWay, propertyChanged: IsOpenChanged);

    public static readonly BindableProperty MessageProperty = BindableProperty.Create(
        nameof(Message), typeof(string), typeof(SnackBar), null, BindingMode.TwoWay);

    /// <summary>
    /// Created on the first open and reused afterwards; it is null until then, so closing before
    /// any open stops nothing.
    /// </summary>
    private IDispatcherTimer _timer;

    public string Image
    {
        get => (string)GetValue(ImageProperty);
        set => SetValue(ImageProperty, value);
    }

    public bool IsOpen
    {
        get => (bool)GetValue(IsOpenProperty);
        set => SetValue(IsOpenProperty, value);
    }

    public string Message
    {
        get => (string)GetValue(MessageProperty);
        set => SetValue(MessageProperty, value);
    }

    public SnackBar()
    {
        InitializeComponent();
    }

    private static void IsOpenChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var snackBar = (SnackBar)bindable;
        var isOpen = (bool)newValue;
        snackBar.IsVisible = isOpen;

        // A close by the view model stops the timer, so a pending tick does not set IsOpen again
        // later.
        if (!isOpen)
        {
            snackBar._timer?.Stop();
            return;
        }

        if (snackBar._timer == null)
        {
            // The tick handler captures this instance and, being non-repeating, fires once per
            // Start.
            snackBar._timer = snackBar.Dispatcher.CreateTimer();
            snackBar._timer.Interval = OpenTime;
            snackBar._timer.IsRepeating = false;
            snackBar._timer.Tick += (_, _) => snackBar.IsOpen = false;
        }
        snackBar._timer.Start();
    }
}
