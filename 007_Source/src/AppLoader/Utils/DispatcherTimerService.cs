using System;
using System.Windows.Threading;

namespace zalrator.AppLoader
{
    public class DispatcherTimerService : IDisposable
    {
        readonly DispatcherTimer dispatcherTimer;

        public DispatcherTimerService(long millis = 1000, bool stopAfterTick = false)
        {
            this.IsStopAfterTick = stopAfterTick;
            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler((s, e) =>
            {
                Tick?.Invoke(s, e);
                if (IsStopAfterTick)
                    this.Dispose();
            });
            dispatcherTimer.Interval = new TimeSpan(millis * TimeSpan.TicksPerMillisecond);
            dispatcherTimer.Start();
        }

        public event EventHandler Tick;
        public bool IsStopAfterTick { get; private set; }

        public void StopAfterTick()
        {
            this.IsStopAfterTick = true;
        }

        public void Dispose()
        {
            dispatcherTimer.Stop();
        }
    }
}
