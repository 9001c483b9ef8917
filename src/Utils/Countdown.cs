namespace velvivan.Utils;

/// <summary>
/// Counts down to EndDate (local time) once a second: Ticked while time remains, then Completed
/// once, when the end is reached, and the countdown stops.
/// </summary>
public class Countdown
{
    private DeviceTimer _timer;

    public event Action Ticked;

    public event Action Completed;

    public DateTime EndDate { get; set; }

    public TimeSpan RemainTime { get; private set; }

    /// <summary>
    /// Starts, or starts over with the current EndDate.
    /// </summary>
    public void Start()
    {
        RemainTime = EndDate - DateTime.Now;
        _timer ??= new DeviceTimer(Tick, TimeSpan.FromSeconds(1));
        _timer.Restart();
    }

    private void Tick()
    {
        RemainTime = EndDate - DateTime.Now;
        if (RemainTime > TimeSpan.Zero)
        {
            Ticked?.Invoke();
            return;
        }

        RemainTime = TimeSpan.Zero;
        _timer.Stop();
        Completed?.Invoke();
    }
}
