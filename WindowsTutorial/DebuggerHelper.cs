using Utility;

namespace WindowsTutorial
{
    /// <summary>
    /// Start-up registrations for the property grids of the settings editor and the debugger.
    /// </summary>
    internal static class DebuggerHelper
    {
        /// <summary>
        /// Lets the property grids expand lists and dictionaries item by item. Creates no control.
        /// </summary>
        public static void RegisterTypes()
        {
            ListConverter.RegisterAllLists();
            DictionaryConverter.RegisterAllDictionaries();
        }
    }
}
