/*
 * Runs a call once after a delay, on the thread of a UI element. A one-shot System.Timers.Timer,
 * with SynchronizingObject set, marshals Elapsed to that element; the timer carries the
 * DelayedCall in its Tag and disposes of itself after running it.
 */
using System;
using System.Windows.Forms;

namespace Utility.Forms {
    static class TimerHelper {
        class PayloadTimer : System.Timers.Timer {
            public object Tag = null;
        }

        public static void SetTimeout(this System.ComponentModel.ISynchronizeInvoke uiElement, int interval, Action action) {
            SetTimeout(uiElement, interval, DelayedCall.Create(action));
        }

        public static void SetTimeout<T>(System.ComponentModel.ISynchronizeInvoke uiElement, int interval, Action<T> action, T arg) {
            SetTimeout(uiElement, interval, DelayedCall.Create(action, arg));
        }

        public static void SetTimeout(System.ComponentModel.ISynchronizeInvoke uiElement, int interval, DelayedCall call) {
            // AutoReset false makes the timer fire only once.
            var tmr = new PayloadTimer() { Tag = call, Interval = interval, AutoReset = false, SynchronizingObject = uiElement };
            tmr.Elapsed += (s, e) => {
                var t = s as PayloadTimer;
                var call1 = t.Tag as DelayedCall;
                if (call1 != null) call1.Run();
                t.Dispose();
            };
            tmr.Start();
        }
    }
}
