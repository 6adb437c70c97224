/*
 * Starts the WinForms app with the main menu form. It calls Config.DoCfg with true before any UI
 * exists and with false when the process exits, and prints timestamped debug lines as the form,
 * application and process close.
 */
using System;
using System.Windows.Forms;

namespace WindowsTutorial
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Config.DoCfg(true);
            DebuggerHelper.RegisterTypes();
            AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;

            Application.ApplicationExit += Application_ApplicationExit;
            // These must run before any form is created, because SetCompatibleTextRenderingDefault
            // throws once a window exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var mnu = new MainMenuForm();
            mnu.FormClosed += f_FormClosed;
            Application.Run(mnu);
        }

        private static void f_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Debug.Print only produces output in builds with DEBUG defined.
            System.Diagnostics.Debug.Print("FormExit" + DateTime.Now.ToLongTimeString());
        }

        private static void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            System.Diagnostics.Debug.Print("ProcessExit " + DateTime.Now.ToLongTimeString());
            Config.DoCfg(false);
        }

        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            System.Diagnostics.Debug.Print("AppExit " + DateTime.Now.ToLongTimeString());
        }
    }
}
