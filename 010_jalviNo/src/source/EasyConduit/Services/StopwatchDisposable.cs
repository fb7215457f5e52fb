/*
 * Starts timing on construction and acts as a periodic gate: Timer returns true once more than the
 * given time has passed and then restarts the clock.
 */
using System;
using System.Diagnostics;

namespace jalviNo.Services;

public class StopwatchDisposable : IDisposable
{
    private Stopwatch stopwatch;
    public StopwatchDisposable()
    {
        this.stopwatch = Stopwatch.StartNew();
    }
    /// <summary>
    /// With the default of 1000, a call at 1200 ms returns true and resets the clock to zero, and a
    /// call 500 ms later returns false.
    /// </summary>
    public bool Timer(long millis = 1000)
    {
        var result = this.stopwatch.ElapsedMilliseconds > millis;
        if (result)
        {
            this.stopwatch.Restart();
        }
        return result;
    }
    public double ElapsedMilliseconds => this.stopwatch.ElapsedMilliseconds;

    public void Dispose()
    {
        this.stopwatch.Stop();
    }
}
