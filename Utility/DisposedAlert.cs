/*
 * Disposable marker that records disposal and raises the Disposed event; the constructor's handler
 * is subscribed first, and Tag holds arbitrary caller data.
 */
using System;

namespace Utility
{
    /// <summary>
    /// Class that raises a Disposed event if it is disposed.
    /// </summary>
    public class DisposedAlert : IDisposable
    {
        public event EventHandler Disposed;
        bool _isDisposed = false;
        object _tag = null;

        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        public DisposedAlert(EventHandler onDisposed)
        {
            Disposed += onDisposed;
        }

        /// <summary>
        /// Each call, repeats included, sets the flag and raises the event to every subscriber.
        /// </summary>
        public void Dispose()
        {
            IsDisposed = true;
            if (Disposed != null)
                Disposed(this, EventArgs.Empty);
        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
    }
}
