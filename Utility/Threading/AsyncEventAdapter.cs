using System;
using System.Collections.Generic;
using System.Threading;

namespace Utility.Threading
{
	/// <summary>Supports direct conversion of most events to asynchronous events.</summary>
	/// <remarks>Use this class as a member of the owning class, register for its/your "Event"
	/// instead of a conventional event, and call "Handler" on the AsyncEventAdapter class.
	/// </remarks>
	public class AsyncEventAdapter<TEventArgs> : Utility.Threading.AsyncEventSource
		where TEventArgs : EventArgs
	{
		#region public System.Threading.SynchronizationContext EventContext...

		/// <summary>Called by owning class to make events raise on the owner's correct context.</summary>
		/// <remarks>Usually the current context.</remarks>
		public SynchronizationContext EventContext { get { return MainContext; } set { MainContext = value; } }
		#endregion

		#region public event System.EventHandler<TEventArgs> Event...
		private EventHandler<TEventArgs> eventHandler;
		/// <summary>Used in place of a standard event property.</summary>
		/// <remarks>Subscribers can add handlers with standard +=/-= syntax.</remarks>
		public event EventHandler<TEventArgs> Event
		{
			add
			{
				// Lock-free add: build the combined delegate from a snapshot and publish it only
				// if the field still holds that snapshot, else retry with the value another thread
				// stored. Without the loop two concurrent subscribers could overwrite each other.
				EventHandler<TEventArgs> initialValue = this.eventHandler;
				EventHandler<TEventArgs> comparedValue;
				do
				{
					comparedValue = initialValue;
					EventHandler<TEventArgs> newValue = (EventHandler<TEventArgs>)System.Delegate.Combine(comparedValue, value);
					initialValue = Interlocked.CompareExchange<EventHandler<TEventArgs>>(ref this.eventHandler, newValue, comparedValue);
				}
				while (!Object.ReferenceEquals(initialValue, comparedValue));
			}
			remove
			{
				// Same compare-and-swap retry as add; removing a handler that was never added
				// leaves the list unchanged and the loop exits after one pass.
				EventHandler<TEventArgs> initialValue = this.eventHandler;
				EventHandler<TEventArgs> comparedValue;
				do
				{
					comparedValue = initialValue;
					EventHandler<TEventArgs> newValue = (EventHandler<TEventArgs>)System.Delegate.Remove(comparedValue, value);
					initialValue = Interlocked.CompareExchange<EventHandler<TEventArgs>>(ref this.eventHandler, newValue, comparedValue);
				}
				while (!Object.ReferenceEquals(initialValue, comparedValue));
			}
		}
		#endregion

		#region public bool PostEventAsync...
		private bool postEventAsync;
		/// <summary>Control whether to use Post (async) or SendEvent when the target
		/// handles the context switch dispatch.</summary>
		public bool PostEventAsync { get { return postEventAsync; } set { postEventAsync = value; } }
		#endregion

		#region public void Handler(object sender, TEventArgs e)
		/// <summary>Replace once-and-for all your standard event with this class.</summary>
		/// <remarks>Register handlers on the "Event" property, and try not to raise any events
		/// directly.</remarks>
		public void Handler(object sender, TEventArgs e)
		{
			// Copy to a local so a concurrent unsubscribe cannot turn the field null between the
			// check and the raise.
			EventHandler<TEventArgs> handler = this.eventHandler;
			// With no subscribers nothing is raised. The last argument is the inverse of
			// PostEventAsync, so false means a synchronous send.
			if (handler != null)
				RaiseEvent(handler, sender, e, !PostEventAsync);
		}
		#endregion
	}
}
