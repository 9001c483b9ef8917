/*
 * Checks small helpers the app's features use: the mapping of quiz scale option ids, the Countdown
 * timer, and the birth-year list and year change in the timeago Utils, here aliased YearUtils. The
 * countdown test installs ManualDispatcher as DispatcherProvider.Current and sets
 * Application.Current to null, so the Countdown gets a ManualTimer that ticks only when the test
 * calls Fire. Both globals are put back in finally. They are process-wide, so the collection runs
 * without parallelism.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using velvivan.Constants.Enums;
using velvivan.Utils;
using Xunit;
using YearUtils = velvivan.Libraries.Services.Timeago.Utils;

namespace velvivan.Tests;

[CollectionDefinition(nameof(FoundationUtilsTests), DisableParallelization = true)]
public class FoundationUtilsCollection;

/// <summary>
/// The small rules the jobs rest on: quiz answers, the 24-hour lock countdown, birth years.
/// </summary>
[Collection(nameof(FoundationUtilsTests))]
public class FoundationUtilsTests
{
    /// <summary>
    /// Ids 1 to 5 map onto the scale; anything outside it, such as 0 or 6, gives NoAnswer.
    /// </summary>
    [Theory]
    [InlineData(1, QuizAnswerEnum.StronglyDisagree)]
    [InlineData(5, QuizAnswerEnum.StronglyAgree)]
    [InlineData(0, QuizAnswerEnum.NoAnswer)]
    [InlineData(6, QuizAnswerEnum.NoAnswer)]
    public void QuizAnswer_maps_the_option_id_of_the_scale(int id, QuizAnswerEnum expected)
    {
        Assert.Equal(expected, QuizAnswerHelper.GetEnumFromValue(id));
    }

    [Fact]
    public void Countdown_ticks_while_time_remains_then_completes_once_and_stops()
    {
        var dispatcher = new ManualDispatcher();
        var previousProvider = DispatcherProvider.Current;
        var previousApp = Application.Current;
        Application.Current = null;
        DispatcherProvider.SetCurrent(dispatcher);
        try
        {
            var countdown = new Countdown();
            int ticked = 0, completed = 0;
            countdown.Ticked += () => ticked++;
            countdown.Completed += () => completed++;

            countdown.EndDate = DateTime.Now.AddHours(24);
            countdown.Start();
            // Start must create exactly one timer through the dispatcher.
            var timer = Assert.Single(dispatcher.Timers);
            timer.Fire();
            Assert.Equal((1, 0), (ticked, completed));
            // After one tick with 24 hours left, RemainTime is just under 24 hours; the lower
            // bound of 23.9 hours leaves six minutes of slack.
            Assert.InRange(countdown.RemainTime, TimeSpan.FromHours(23.9), TimeSpan.FromHours(24));

            // With EndDate moved into the past, the next tick completes instead of ticking:
            // Completed fires once, RemainTime is zero and the timer stops.
            countdown.EndDate = DateTime.Now.AddSeconds(-1);
            timer.Fire();
            Assert.Equal((1, 1), (ticked, completed));
            Assert.Equal(TimeSpan.Zero, countdown.RemainTime);
            Assert.False(timer.IsRunning);
        }
        finally
        {
            DispatcherProvider.SetCurrent(previousProvider);
            Application.Current = previousApp;
        }
    }

    [Fact]
    public void Birth_years_cover_adults_and_the_chosen_year_keeps_the_date()
    {
        var years = YearUtils.LoadPossibleYears();
        var thisYear = DateTime.Now.Year;
        // The list opens with the year 18 years back and leaves out the year 17 years back, so it
        // holds adult birth years only.
        Assert.Equal((thisYear - 18).ToString(), years[0].Value);
        Assert.Null(years.Find(x => x.Value == (thisYear - 17).ToString()));
        Assert.NotNull(years.Find(x => x.Value == "1990"));

        // A leap day moved to a year without one lands on 28 February, and the time of day is
        // kept.
        Assert.Equal(new DateTime(1990, 2, 28, 10, 0, 0), YearUtils.ChangeYear(new DateTime(2024, 2, 29, 10, 0, 0), 1990));
        // A null year gives null, not the unchanged date.
        Assert.Null(YearUtils.ChangeYear(DateTime.Now, null));
    }

    private sealed class ManualDispatcher : IDispatcher, IDispatcherProvider
    {
        public List<ManualTimer> Timers { get; } = [];
        public bool IsDispatchRequired => false;
        public bool Dispatch(Action action) { action(); return true; }
        /// <summary>
        /// The delay is ignored and the action runs at once.
        /// </summary>
        public bool DispatchDelayed(TimeSpan delay, Action action) { action(); return true; }
        public IDispatcherTimer CreateTimer() { var timer = new ManualTimer(); Timers.Add(timer); return timer; }
        public IDispatcher GetForCurrentThread() => this;
    }

    private sealed class ManualTimer : IDispatcherTimer
    {
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; }
        public bool IsRunning { get; private set; }
        public event EventHandler Tick;
        /// <summary>
        /// Start and Stop only flip IsRunning, so the test can see whether Countdown stopped its
        /// timer.
        /// </summary>
        public void Start() => IsRunning = true;
        public void Stop() => IsRunning = false;
        public void Fire() => Tick?.Invoke(this, EventArgs.Empty);
    }
}
