namespace WindowsTutorial.Properties {
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Typed access to the program's resources (Resources.resx).
    /// </summary>
    internal class Resources {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("WindowsTutorial.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string LessonTopics {
            get { return ResourceManager.GetString("LessonTopics", resourceCulture); }
        }

        internal static System.Drawing.Bitmap mini_menu_title {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("mini_menu_title", resourceCulture); }
        }

        internal static System.Drawing.Bitmap pausebutton {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("pausebutton", resourceCulture); }
        }

        internal static System.Drawing.Bitmap previousbutton {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("previousbutton", resourceCulture); }
        }

        internal static System.Drawing.Bitmap nextbutton {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("nextbutton", resourceCulture); }
        }

        internal static System.Drawing.Bitmap stopbutton {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("stopbutton", resourceCulture); }
        }

        internal static System.Drawing.Bitmap replaybutton {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("replaybutton", resourceCulture); }
        }

        internal static System.Drawing.Bitmap playbutton {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("playbutton", resourceCulture); }
        }

        internal static System.Drawing.Bitmap play_blue16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("play_blue16", resourceCulture); }
        }

        internal static System.Drawing.Bitmap fast_forward_blue16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("fast_forward_blue16", resourceCulture); }
        }

        internal static System.Drawing.Bitmap pause_blue16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("pause_blue16", resourceCulture); }
        }

        internal static System.Drawing.Bitmap stop_blue16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("stop_blue16", resourceCulture); }
        }

        internal static System.Drawing.Bitmap DDORes_dll_28_10 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("DDORes_dll_28_10", resourceCulture); }
        }

        internal static System.Drawing.Bitmap search {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("search", resourceCulture); }
        }

        internal static System.Drawing.Bitmap advanced {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("advanced", resourceCulture); }
        }
    }
}
