using System;

namespace Utility
{
    /// <summary>
    /// This class makes it easy to invoke a delegate later or asynchronously.  It consolidates the 
    /// function call and args into one structure similar to the void*,int construct
    /// commonly used in C and C++.
    /// </summary>
    public class DelayedCall
    {
        #region Properties

        public Delegate Delegate { get; set; } = null;
        public object[] Args { get; set; } = null;

        #endregion Properties

        #region Constructors

        public DelayedCall()
        {
        }

        public DelayedCall(Delegate action, params object[] args)
        {
            Delegate = action;
            Args = args;
        }

        #endregion Constructors

        #region Helpers

        #region Generic Creators

        public static DelayedCall Create<TReturn, T1, T2, T3>(Func<T1, T2, T3, TReturn> action, T1 arg1, T2 arg2, T3 arg3)
        {
            return new DelayedCall(action, new object[] { arg1, arg2, arg3 });
        }

        public static DelayedCall Create<TReturn, T1, T2>(Func<T1, T2, TReturn> action, T1 arg1, T2 arg2)
        {
            return new DelayedCall(action, new object[] { arg1, arg2 });
        }

        public static DelayedCall Create<TReturn, T>(Func<T, TReturn> action, T arg)
        {
            return new DelayedCall(action, new object[] { arg });
        }

        public static DelayedCall Create<TReturn>(Func<TReturn> action)
        {
            return new DelayedCall(action, new object[] { });
        }

        public static DelayedCall Create<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            return new DelayedCall(action, new object[] { arg1, arg2, arg3 });
        }

        public static DelayedCall Create<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            return new DelayedCall(action, new object[] { arg1, arg2 });
        }

        public static DelayedCall Create<T>(Action<T> action, T arg)
        {
            return new DelayedCall(action, new object[] { arg });
        }

        public static DelayedCall Create(Action action)
        {
            return new DelayedCall(action, new object[] { });
        }

        #endregion Generic Creators

        #region Event Delegate Creators

        public static DelayedCall Create<T>(EventHandler<T> evt, object sender, T e)
            where T : EventArgs
        {
            return new DelayedCall(evt, new object[] { sender, e });
        }

        public static DelayedCall Create(EventHandler evt, object sender, EventArgs e)
        {
            return new DelayedCall(evt, new object[] { sender, e });
        }

        #endregion Event Delegate Creators

        #endregion Helpers

        /// <summary>
        /// The args are passed through DynamicInvoke, so a type mismatch fails at call time and
        /// exceptions arrive wrapped in TargetInvocationException.
        /// </summary>
        public object Run()
        {
            if (Delegate != null)
                return Delegate.DynamicInvoke(Args);
            return null;
        }

        /// <summary>
        /// Invokes this function with the underlying Func or Event set as the parameter
        /// to the TimerCallback signature.  This makes it very easy to create a Timer that
        /// executes one of these delegates.
        /// </summary>
        public void Callback(object dummy)
        {
            this.Run();
        }
    }
}
