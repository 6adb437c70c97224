/*
 * Static helpers for forms. They find open windows of a given type through Application.OpenForms,
 * keep one instance of a window type, fade a form's opacity with a WinForms Timer whose Tag holds
 * the fade state, restore minimized windows through Win32 ShowWindow, and wrap MessageBox.
 * ShowSingleWindow builds on FindOpenWindow and Restore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Utility.Forms {
    static class FormHelper {
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
        private static extern int ShowWindow(IntPtr hWnd, uint nCmdShow);
        const uint SW_RESTORE = 0x09;
        /// <summary>
        /// A newly created instance is returned without being shown.
        /// </summary>
        public static T FindOpenWindow<T>(bool createNewIfNotFound) where T : Form, new() {
            var f = FindOpenWindow<T>();
            return (f == null & createNewIfNotFound) ? new T() : f;
        }

        /// <summary>
        /// Returns the first match in OpenForms order, subclasses included, or null when none is
        /// open.
        /// </summary>
        public static T FindOpenWindow<T>() where T : Form {
            foreach (var f in Application.OpenForms) {
                if (f is T) {
                    return (T)f;
                }
            }
            return default(T);
        }

        public static T ShowSingleWindow<T>(IWin32Window owner) where T : Form, new() {
            bool createdNew;
            return ShowSingleWindow<T>(owner, out createdNew);
        }

        /// <summary>
        /// createdNew tells the caller whether the window was made here or an existing one was
        /// activated.
        /// </summary>
        public static T ShowSingleWindow<T>(IWin32Window owner, out bool createdNew) where T : Form, new() {
            var f = FindOpenWindow<T>();

            if (f == null) {
                createdNew = true;
                try {
                    f = new T();
                } catch (System.Reflection.TargetInvocationException tie) {
                    var inner = tie.InnerException;
                    if (inner != null) throw new System.Reflection.TargetInvocationException("An error occurred in the constructor of " + System.ComponentModel.TypeDescriptor.GetClassName(typeof(T)) + ": " + inner.Message, inner);
                    else throw;
                }
                if (owner == null) f.Show();
                else f.Show(owner);
            } else {
                createdNew = false;
                // A minimized window is restored first so that activating it makes it visible.
                if (f.WindowState == FormWindowState.Minimized) Restore(f);
                f.Activate();
            }
            return f;
        }

        /// <summary>
        /// Holds the state of one fade in its timer's Tag, so a single static tick handler can
        /// serve several fades at once.
        /// </summary>
        class FadeArgs {
            public Form Form;
            public bool FadeOut;
            public int MaxSteps;
            public Action<object> OnComplete;
            public object State;
            public int Step;
            public double MaxOpacity;
        }

        public static void DoFade(this Form f, bool fadeOut, int totalDurationMs) {
            // One step per 50 ms, at least one: a 500 ms fade gets 10 steps.
            var steps = Math.Max(1, totalDurationMs / 50);
            DoFade(f, fadeOut, totalDurationMs, steps, null, null);
        }

        public static void DoFade(this Form f, bool fadeOut, int totalDurationMs, int numSteps, Action<object> onComplete, object state, double maxOpacity = 1.0) {
            var t = new Timer();
            // The tick interval is at least 1 ms; 500 ms over 10 steps gives 50 ms.
            t.Interval = Math.Max(totalDurationMs / numSteps, 1);
            t.Tag = new FadeArgs() {
                Form = f,
                FadeOut = fadeOut,
                MaxSteps = numSteps,
                OnComplete = onComplete,
                State = state,
                Step = 0,
                MaxOpacity = maxOpacity,
            };

            t.Tick += FadeTimer_Tick;
            t.Start();
            // Runs step 0 at once, so the starting opacity is applied without waiting a full
            // interval.
            FadeTimer_Tick(t, EventArgs.Empty);
        }

        /// <summary>
        /// Steps run from 0 through MaxSteps inclusive. With 10 steps a fade-in sets opacity to 0,
        /// 0.1, … 1.0 times MaxOpacity, and shows a hidden form on its first tick. After the last
        /// step the timer is stopped and disposed, the opacity is set to its end value, and
        /// OnComplete receives State even if the form was disposed.
        /// </summary>
        static void FadeTimer_Tick(object sender, EventArgs e) {
            var t = sender as Timer;
            var args = (FadeArgs)t.Tag;
            if (!args.Form.IsDisposed) {
                var percent = (double)args.Step / (double)args.MaxSteps;
                if (args.FadeOut) percent = 1.0 - percent;
                args.Form.Opacity = percent * args.MaxOpacity;
                if (!args.FadeOut & !args.Form.Visible) args.Form.Show();
            }

            args.Step++;
            if (args.Step > args.MaxSteps) {
                t.Stop();
                t.Dispose();

                if (!args.Form.IsDisposed) args.Form.Opacity = args.FadeOut ? 0 : args.MaxOpacity;
                if (args.OnComplete != null) args.OnComplete(args.State);
            }
        }

        /// <summary>
        /// A maximized or minimized form reports its RestoreBounds, so the result is always the
        /// normal-state rectangle.
        /// </summary>
        public static Rectangle GetNormalBounds(this Form f) {
            if (f.WindowState == FormWindowState.Maximized || f.WindowState == FormWindowState.Minimized) {
                return f.RestoreBounds;
            }
            return f.Bounds;
        }

        public static void CenterInside(this Form f, Control centerInside) {
            f.Bounds = f.Bounds.CenteredInside(centerInside.RectangleToScreen(centerInside.DisplayRectangle));
        }

        public static void Restore(this Form form) {
            if (!form.Visible) form.Visible = true;
            // Makes a hidden form visible, then asks Win32 to restore it when it is minimized.
            if (form.WindowState == FormWindowState.Minimized)
                ShowWindow(form.Handle, SW_RESTORE);
        }

        /// <summary>
        /// Overloads fill in an Information icon, OK only and Button1 by default; title comes
        /// before text here, the reverse of MessageBox.Show.
        /// </summary>
        public static DialogResult Msgbox(this IWin32Window f, string title, string text) {
            return Msgbox(f, title, text, MessageBoxIcon.Information);
        }

        public static DialogResult Msgbox(this IWin32Window f, string title, string text, MessageBoxIcon icon) {
            return Msgbox(f, title, text, icon, MessageBoxButtons.OK);
        }

        public static DialogResult Msgbox(this IWin32Window f, string title, string text, MessageBoxIcon icon, MessageBoxButtons buttons) {
            return Msgbox(f, title, text, icon, buttons, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Msgbox(this IWin32Window f, string title, string text, MessageBoxIcon icon, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton) {
            return MessageBox.Show(f, text, title, buttons, icon, defaultButton);
        }

        /// <summary>
        /// Collects every open form of the type, in OpenForms order.
        /// </summary>
        public static IList<FormT> FindAllWindows<FormT>() where FormT : Form {
            var result = new List<FormT>(Application.OpenForms.Count);

            foreach (var f in Application.OpenForms) {
                if (f is FormT) result.Add((FormT)f);
            }
            return result;
        }
    }
}
