namespace velvivan.Utils;

/// <summary>
/// A timer on the UI dispatcher, so the callback runs on the main thread and may touch bound
/// properties. With repeat false it fires once per Start or Restart.
/// </summary>
public class DeviceTimer
{
    private readonly IDispatcherTimer _timer;

    public DeviceTimer(Action callback, TimeSpan interval, bool repeat = true)
    {
        var dispatcher = Application.Current?.Dispatcher ?? Dispatcher.GetForCurrentThread();
        _timer = dispatcher.CreateTimer();
        _timer.Interval = interval;
        _timer.IsRepeating = repeat;
        _timer.Tick += (_, _) => callback();
    }

    public void Start()
    {
        _timer.Start();
    }

    public void Stop()
    {
        _timer.Stop();
    }

    /// <summary>
    /// Starts the interval over, e.g. after the user moved the carousel by hand.
    /// </summary>
    public void Restart()
    {
        _timer.Stop();
        _timer.Start();
    }
}
