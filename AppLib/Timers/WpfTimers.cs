/*
 * Two ILnTimer implementations offer the same Tick event and millisecond Interval over different
 * timers. One raises Tick on the dispatcher thread it was created on; the other raises it on
 * thread-pool threads, so its handlers must marshal any UI work themselves.
 */
using System;
using System.Windows.Threading;
using pclibCS;

namespace AppLib.Timers
{
    /// <summary>
    /// A timer whose Tick comes on the UI thread.
    /// </summary>
    public class WpfTimer : ILnTimer
    {
        private readonly DispatcherTimer _timer = new DispatcherTimer();

        public WpfTimer()
        {
            // Forwards each DispatcherTimer tick; the null check lets ticks pass harmlessly when
            // nothing is subscribed.
            _timer.Tick += (sender, e) => Tick?.Invoke();
        }

        public event Action Tick;

        public int Interval
        {
            get { return (int)_timer.Interval.TotalMilliseconds; }
            set { _timer.Interval = TimeSpan.FromMilliseconds(value); }
        }

        public void Start()
        {
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }
    }

    /// <summary>
    /// A timer whose Tick comes on a thread-pool thread.
    /// </summary>
    public class WpfNotDispatchedTimer : ILnTimer
    {
        private readonly System.Timers.Timer _timer = new System.Timers.Timer();

        public WpfNotDispatchedTimer()
        {
            // No SynchronizingObject is set, so Elapsed runs on pool threads and handlers can
            // overlap when one runs longer than the interval.
            _timer.Elapsed += (sender, e) => Tick?.Invoke();
        }

        public event Action Tick;

        public int Interval
        {
            get { return (int)_timer.Interval; }
            // System.Timers.Timer rejects an interval of zero or less with an ArgumentException.
            set { _timer.Interval = value; }
        }

        public void Start()
        {
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }
    }
}
