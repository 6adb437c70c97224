/*
 * Holds debugger settings as public properties, and is persisted by Config as one of its three
 * objects.
 */
namespace WindowsTutorial
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using Utility;
    using Utility.IO;

    public class ScriptDebugConfig
    {
        /// <summary>
        /// DefaultValue attributes only describe defaults and set nothing, so the constructor
        /// assigns the same true values itself; SkipHotkey gets a default here without a matching
        /// attribute.
        /// </summary>
        public ScriptDebugConfig() {
            LoadRecentText = LoadRecentFile = DoUiUpdates = true;
            SkipHotkey = "Win+F10";
            // The attribute on BugReportUrl repeats this constant's text as a literal, so the two
            // must be kept identical.
            BugReportUrl = DEF_BugReportUrl;
        }
        public String ScriptText { get; set; }
        public String LastFile { get; set; }
        [DefaultValue(true)]
        public Boolean LoadRecentText { get; set; }
        [DefaultValue(true)]
        public Boolean LoadRecentFile { get; set; }
        public Size WindowSize { get; set; }
        public Int32 CodeSplitPos { get; set; }
        public Int32 InfoSplitPos { get; set; }
        public String MovieTimeout { get; set; }
        public String FindInFiles { get; set; }
        public Boolean ShowOnTop { get; set; }
        [DefaultValue(true)]
        public Boolean DoUiUpdates { get; set; }
        public String SkipHotkey { get; set; }

        // ReSharper disable MemberCanBePrivate.Global
        const String DEF_BugReportUrl = "http://bugreport.example/coding/pcAssistant/bugreport.php";
        // ReSharper restore MemberCanBePrivate.Global
        [DefaultValue("http://bugreport.example/coding/pcAssistant/bugreport.php")]
        public String BugReportUrl { get; set; }
        public String LastOpenSavedir { get; set; }
    }
}
