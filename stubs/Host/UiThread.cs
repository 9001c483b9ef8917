// Stand-in for the Android main thread: one thread that runs every UI action, timer tick and await continuation in turn.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace Host;

public sealed class UiThread : SynchronizationContext, IDispatcherProvider, IDispatcher
{
    readonly BlockingCollection<Action> _queue = new();
    readonly Thread _thread;
    int _busy;

    public UiThread()
    {
        _thread = new Thread(Loop) { IsBackground = true, Name = "ui" };
        _thread.Start();
    }

    void Loop()
    {
        SetSynchronizationContext(this);
        foreach (var action in _queue.GetConsumingEnumerable())
        {
            Interlocked.Increment(ref _busy);
            try { action(); }
            catch (Exception e) { Console.Error.WriteLine($"[ui] {e}"); }
            finally { Interlocked.Decrement(ref _busy); }
        }
    }

    /// <summary>True while nothing waits in the queue and nothing runs on the thread.</summary>
    public bool IsIdle => _queue.Count == 0 && Volatile.Read(ref _busy) == 0;

    public override void Post(SendOrPostCallback d, object state) => Dispatch(() => d(state));
    public override void Send(SendOrPostCallback d, object state) => Run(() => d(state)).GetAwaiter().GetResult();

    /// <summary>Runs an action on the UI thread and waits for it.</summary>
    public Task Run(Action action) => Run(() => { action(); return Task.CompletedTask; });

    /// <summary>Runs an asynchronous action on the UI thread and completes when it does.</summary>
    public Task Run(Func<Task> action)
    {
        var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        Dispatch(async () =>
        {
            try { await action(); done.SetResult(); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task;
    }

    public T Get<T>(Func<T> read)
    {
        // Already on the UI thread (a read inside a read): waiting on the queue would wait on itself.
        if (!IsDispatchRequired) return read();
        T value = default;
        Run(() => { value = read(); }).GetAwaiter().GetResult();
        return value;
    }

    IDispatcher IDispatcherProvider.GetForCurrentThread() => this;

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;

    public bool Dispatch(Action action)
    {
        try { _queue.Add(action); return true; }
        catch (InvalidOperationException) { return false; }     // the app has quit
    }

    /// <summary>The app quits: what it had pending or delayed never runs.</summary>
    public void Stop() => _queue.CompleteAdding();

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    sealed class Timer : IDispatcherTimer
    {
        readonly UiThread _ui;
        System.Threading.Timer _timer;
        public Timer(UiThread ui) => _ui = ui;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            var period = IsRepeating ? Interval : Timeout.InfiniteTimeSpan;
            _timer = new System.Threading.Timer(_ => _ui.Dispatch(() =>
            {
                if (!IsRunning) return;
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, period);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
