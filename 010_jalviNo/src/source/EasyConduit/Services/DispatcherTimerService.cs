/*
 * Raises Tick repeatedly at SystemIdle priority on the dispatcher of the thread that created it,
 * starting at once. If IsStopAfterTick is set, either at construction or through StopAfterTick,
 * the timer stops right after the next Tick handlers run. Dispose only stops the timer.
 */
using System;
using System.Windows.Threading;

namespace jalviNo.Services;
public class DispatcherTimerService : IDisposable
{
    public bool IsStopAfterTick { get; private set; }
    public event EventHandler Tick;
    private readonly DispatcherTimer dispatcherTimer;
    public DispatcherTimerService(long millis = 1000, bool stopAfterTick = false)
    {
        this.IsStopAfterTick = stopAfterTick;
        this.dispatcherTimer = new DispatcherTimer(DispatcherPriority.SystemIdle, Dispatcher.CurrentDispatcher);
        this.dispatcherTimer.Tick += (s, e) => { Tick?.Invoke(s, e); if (this.IsStopAfterTick) { Dispose(); } };
        // Converts milliseconds to ticks; the default of 1000 ms becomes 10,000,000 ticks, which
        // is one second.
        this.dispatcherTimer.Interval = new TimeSpan(millis * TimeSpan.TicksPerMillisecond);
        this.dispatcherTimer.Start();
    }
    public void StopAfterTick()
    {
        this.IsStopAfterTick = true;
    }
    public void Dispose()
    {
        this.dispatcherTimer.Stop();
    }
}
