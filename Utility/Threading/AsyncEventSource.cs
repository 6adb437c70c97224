using System;
using System.Threading;

namespace Utility.Threading
{
    /// <summary>
    /// Extend this class to make event firing easier when your event handlers need
    /// to run in the main thread.
    /// </summary>
    public class AsyncEventSource
    {
        #region Properties

        protected SynchronizationContext MainContext { get; set; } = null;
        /// <summary>
        /// A thread counts as main only when its current context is the very context captured at
        /// construction.
        /// </summary>
        protected bool IsMainThread => SynchronizationContext.Current == MainContext;

        #endregion Properties

        #region Constructors

        /// <summary>
        /// The instance must be created on the UI thread. On a thread with no context MainContext
        /// is null, and off-thread raises then fail.
        /// </summary>
        public AsyncEventSource()
        {
            this.MainContext = SynchronizationContext.Current;
        }

        #endregion Constructors

        #region Methods

        protected void RunInMainThread(SendOrPostCallback action, object state, bool synchronous)
        {
            if (action == null)
                return;

            if (IsMainThread)
                action(state);
            else
            {
                // Send blocks until the handler has run on the main thread, while Post queues it
                // and returns at once.
                if (synchronous)
                    MainContext.Send(action, state);
                else
                    MainContext.Post(action, state);
            }
        }

        protected void RaiseEvent<TEventArgs>(EventHandler<TEventArgs> eventDelegate, TEventArgs e, bool synchronous) where TEventArgs : EventArgs
        {
            RaiseEvent<TEventArgs>(eventDelegate, this /*our sender*/, e, synchronous);
        }

        protected void RaiseEvent<TEventArgs>(EventHandler<TEventArgs> eventDelegate, object sender, TEventArgs e, bool synchronous) where TEventArgs : EventArgs
        {
            if (eventDelegate == null)
                return;

            if (IsMainThread)
                eventDelegate(sender, e);
            else
            {
                // The sender and args are bundled into one object because SendOrPostCallback takes
                // a single state argument.
                DelayedCall action = new DelayedCall(eventDelegate, sender, e);

                // Use capture because the arguments are stack allocated and we dont know when the
                // the code we are calling will pop the stack.
                // This is better than just invoking it here.  That could lead to really bad thread 
                // problems that cause exceptions in the UI.
                if (synchronous)
                    MainContext.Send(RunDelayedAction, action);
                else
                    MainContext.Post(RunDelayedAction, action);
            }
        }

        private void RunDelayedAction(object state)
        {
            DelayedCall action = (DelayedCall)state;
            action.Run();
        }

        #endregion Methods
    }
}
