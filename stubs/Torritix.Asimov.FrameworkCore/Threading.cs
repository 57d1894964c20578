// Stand-in for Torritix.Asimov.FrameworkCore.Threading of the maker's general library, which can't
// be had here: a task that runs once a delay has passed.
using System;
using System.Threading;

namespace Torritix.Asimov.FrameworkCore.Threading
{
    /// <summary>
    /// Runs OnFire once the delay of the last Start has passed; Cancel stops a pending run.
    /// </summary>
    public abstract class DelayedTask
    {
        private readonly Timer _Timer;

        protected DelayedTask()
        {
            _Timer = new Timer(state => OnFire(state), null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Starts the countdown again.
        /// </summary>
        public void Start(TimeSpan delay)
        {
            _Timer.Change(delay, Timeout.InfiniteTimeSpan);
        }

        public void Cancel()
        {
            _Timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        protected abstract void OnFire(object state);
    }
}
