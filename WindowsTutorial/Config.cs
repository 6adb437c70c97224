/*
 * Holds the program's three settings objects and moves them to and from a single config file in
 * the application data folder, then republishes derived path variables. DoCfg(true) loads and
 * DoCfg(false) saves; the path variables are filled only after a load or a call to ConfigUpdated.
 */
namespace WindowsTutorial
{
    using System;
    using System.IO;
    using Utility;
    using Utility.Configuration;
    using Utility.IO;

    public static class Config
    {
        const string
            CFG_VERSION = "1.0",
            CAT_ADV = "(Advanced)",
            CAT_DBG = "(Testing)",
            CAT_LOG = "\tLogging",
            CAT_FLD = "\tFiles and Folders",
            CAT_PRF = "\tPerformance";

        public static string DataFolder
        {
            get
            {
                return AppInfo.AppDataSubFolder;
            }
        }

        public static readonly AppConfig App = new AppConfig();
        public static readonly ScriptDebugConfig Debugger = new ScriptDebugConfig();
        public static readonly WindowInfoConfig WinInfo = new WindowInfoConfig();

        public static void DoCfg(bool load) {
            string file = Path.Combine(DataFolder, "pcAssistant.cfg");
            string upgrd = Path.Combine(DataFolder, "UPGRADE_pcAssistant.cfg");
            var f = new XConfig(file, null);
            object[] allobjs = { App, Debugger, WinInfo };
            if (load) {
                if (File.Exists(upgrd)) {
                    // An older config file exists, load the default (based on code)
                    // and then the old overwrite
                    foreach (var obj in allobjs) try {
                        // Each object is loaded on its own with failures swallowed, so one object
                        // that fails to load does not stop the rest before the upgrade file is
                        // applied.
                        f.Load(obj);
                    } catch {}
                    f.Load(upgrd, allobjs);
                    // Deleting the upgrade file makes this merge happen once; later loads take the
                    // else branch.
                    File.Delete(upgrd);
                } else
                    f.Load(allobjs);
                App.AppendFullPath = true;
                UpdatePathVars();
                return;
            }
            f.WriteDefaultMembers = true;
            App.AppendFullPath = false;
            // The finally restores AppendFullPath to true even if saving throws, so the save-time
            // setting never outlives the save.
            try {
                f.Save(allobjs);
            } finally {
                App.AppendFullPath = true;
            }
        }

        /// <summary>
        /// Call after settings change so the path variables pick up a new BaseFolder.
        /// </summary>
        public static void ConfigUpdated() {
            UpdatePathVars();
        }

        /// <summary>
        /// Rebuilds the shared path variable table from scratch while holding a lock on it; exepath
        /// takes App.BaseFolder run through IfEmpty with AppInfo.Folder as the alternative.
        /// </summary>
        static void UpdatePathVars() {
            var pv = ExpandablePath.PathVars;
            lock (pv) {
                pv.Clear();
                pv.Add("datapath", DataFolder);
                pv.Add("exepath", App.BaseFolder.IfEmpty(AppInfo.Folder));
                pv.Add("documents", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            }
        }
    }
}
