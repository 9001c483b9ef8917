/*
 * Shows one ProgressBar per page in equal grid columns and animates only the bar at Current.
 * Changing Total rebuilds the bars and restarts, and changing Current or raising IsReset restarts.
 * Restart fills or clears every bar around Current, then starts a shared dispatcher timer whose
 * Step adds a slice of progress each tick until that bar is full. Changing TimeToWait alone
 * restarts nothing, as it is read only at a restart and on each tick.
 */
using velvivan.Utils;

namespace velvivan.Controls.Components;

/// <summary>
/// Story-style progress: one bar per page (Total). Bars before Current are full, bars after it empty,
/// and the bar of Current fills over TimeToWait milliseconds on the dispatcher's timer. Setting
/// IsReset to true starts the current bar over and sets IsReset back to false.
/// </summary>
public class MultiplesProgressControl : ContentView
{
    /// <summary>
    /// Each tick adds Tick divided by TimeToWait to the bar: with TimeToWait 5000, every 100 ms
    /// tick adds 0.02, so the bar fills after 50 ticks.
    /// </summary>
    private static readonly TimeSpan Tick = TimeSpan.FromMilliseconds(100);

    public static readonly BindableProperty CurrentProperty =
        BindableProperty.Create(nameof(Current), typeof(int), typeof(MultiplesProgressControl), 0,
            propertyChanged: (bindable, _, _) => ((MultiplesProgressControl)bindable).Restart());

    public static readonly BindableProperty TotalProperty =
        BindableProperty.Create(nameof(Total), typeof(int), typeof(MultiplesProgressControl), 0,
            propertyChanged: (bindable, _, _) => ((MultiplesProgressControl)bindable).BuildBars());

    /// <summary>
    /// TwoWay so that the reset to false inside the callback flows back to the bound source, which
    /// can then raise the same trigger again.
    /// </summary>
    public static readonly BindableProperty IsResetProperty =
        BindableProperty.Create(nameof(IsReset), typeof(bool), typeof(MultiplesProgressControl), false, BindingMode.TwoWay,
            propertyChanged: (bindable, _, newValue) =>
            {
                if (!(bool)newValue) return;
                var control = (MultiplesProgressControl)bindable;
                control.Restart();
                // Writing false runs this callback again, which returns at the check above.
                control.IsReset = false;
            });

    public static readonly BindableProperty TimeToWaitProperty =
        BindableProperty.Create(nameof(TimeToWait), typeof(int), typeof(MultiplesProgressControl), 0);

    private readonly Grid _grid;
    private readonly List<ProgressBar> _bars = [];
    /// <summary>
    /// Created on the first restart that has a bar to fill and reused after that, so its Tick
    /// handler is attached only once.
    /// </summary>
    private IDispatcherTimer _timer;

    public MultiplesProgressControl()
    {
        _grid = new Grid { ColumnSpacing = 4, VerticalOptions = LayoutOptions.Center };
        Content = _grid;
    }

    public int Current
    {
        get => (int)GetValue(CurrentProperty);
        set => SetValue(CurrentProperty, value);
    }

    public int Total
    {
        get => (int)GetValue(TotalProperty);
        set => SetValue(TotalProperty, value);
    }

    public bool IsReset
    {
        get => (bool)GetValue(IsResetProperty);
        set => SetValue(IsResetProperty, value);
    }

    public int TimeToWait
    {
        get => (int)GetValue(TimeToWaitProperty);
        set => SetValue(TimeToWaitProperty, value);
    }

    private void BuildBars()
    {
        // Columns are cleared along with the children so there are exactly Total equal star
        // columns; a Total of zero or less leaves no bars.
        _grid.Clear();
        _grid.ColumnDefinitions.Clear();
        _bars.Clear();

        for (var i = 0; i < Total; i++)
        {
            var bar = new ProgressBar
            {
                ProgressColor = ResourcesUtils.GetColorByKey("BaseDark"),
                BackgroundColor = ResourcesUtils.GetColorByKey("Gray200")
            };
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            _grid.Add(bar, i, 0);
            _bars.Add(bar);
        }

        // The new bars all start empty, so a restart is needed to fill those before Current and
        // start the current one.
        Restart();
    }

    private void Restart()
    {
        // Stopped first so a bar left half-filled by the previous Current stops growing.
        _timer?.Stop();

        for (var i = 0; i < _bars.Count; i++)
        {
            // With Total 4 and Current 2 this gives 1, 1, 0, 0, and bar 2 then fills.
            _bars[i].Progress = i < Current ? 1 : 0;
        }

        // Without a bar for Current or a time to fill it, nothing runs.
        if (Current < 0 || Current >= _bars.Count || TimeToWait <= 0) return;

        if (_timer == null)
        {
            _timer = Dispatcher.CreateTimer();
            _timer.Interval = Tick;
            _timer.Tick += (_, _) => Step();
        }
        _timer.Start();
    }

    private void Step()
    {
        if (Current < 0 || Current >= _bars.Count)
        {
            _timer.Stop();
            return;
        }

        var bar = _bars[Current];
        // Math.Min keeps the last step from overshooting: with TimeToWait 250 each tick adds 0.4,
        // giving 0.4, 0.8 and then 1 rather than 1.2.
        bar.Progress = Math.Min(1, bar.Progress + Tick.TotalMilliseconds / TimeToWait);
        // The timer stops once the bar is full; moving on to the next bar is left to whatever sets
        // Current.
        if (bar.Progress >= 1) _timer.Stop();
    }
}
