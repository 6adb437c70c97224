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

        /// <summary>
        /// The images are PNG files embedded beside the .resx (blank placeholders for the art).
        /// </summary>
        static System.Drawing.Bitmap Image(string name) {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("WindowsTutorial.Properties.Images." + name + ".png"))
                return new System.Drawing.Bitmap(stream);
        }

        internal static CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string LessonTopics {
            get { return ResourceManager.GetString("LessonTopics", resourceCulture); }
        }

        internal static System.Drawing.Bitmap mini_menu_title {
            get { return Image("title"); }
        }

        internal static System.Drawing.Bitmap pausebutton {
            get { return Image("button"); }
        }

        internal static System.Drawing.Bitmap previousbutton {
            get { return Image("button"); }
        }

        internal static System.Drawing.Bitmap nextbutton {
            get { return Image("button"); }
        }

        internal static System.Drawing.Bitmap stopbutton {
            get { return Image("button"); }
        }

        internal static System.Drawing.Bitmap replaybutton {
            get { return Image("button"); }
        }

        internal static System.Drawing.Bitmap playbutton {
            get { return Image("button"); }
        }

        internal static System.Drawing.Bitmap play_blue16 {
            get { return Image("icon16"); }
        }

        internal static System.Drawing.Bitmap fast_forward_blue16 {
            get { return Image("icon16"); }
        }

        internal static System.Drawing.Bitmap pause_blue16 {
            get { return Image("icon16"); }
        }

        internal static System.Drawing.Bitmap stop_blue16 {
            get { return Image("icon16"); }
        }

        internal static System.Drawing.Bitmap DDORes_dll_28_10 {
            get { return Image("icon16"); }
        }

        internal static System.Drawing.Bitmap search {
            get { return Image("icon16"); }
        }

        internal static System.Drawing.Bitmap advanced {
            get { return Image("icon16"); }
        }
    }
}
