using System;
using System.Threading;

namespace Utility {
    /// <summary>
    /// A monitor lock taken with a time limit and released by Dispose, for use with <c>using</c>.
    /// </summary>
    public struct TimedLock : IDisposable {
        private readonly object _target;

        private TimedLock(object target) {
            _target = target;
        }

        /// <summary>
        /// Enters the lock on <paramref name="target"/>, waiting at most <paramref name="timeout"/>;
        /// throws TimeoutException when it cannot be had in time. Re-entrant on the same thread.
        /// </summary>
        public static TimedLock Lock(object target, TimeSpan timeout) {
            if (target == null) throw new ArgumentNullException("target");
            if (!Monitor.TryEnter(target, timeout))
                throw new TimeoutException("Timed out after " + timeout.TotalMilliseconds + " ms waiting for a lock.");
            return new TimedLock(target);
        }

        public void Dispose() {
            if (_target != null) Monitor.Exit(_target);
        }
    }
}
