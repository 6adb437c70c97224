/*
 * Declares the small enums the script parser uses for stepping, waiting, resuming, choosing state
 * parts and classifying lines, plus the block-type lookup for a stack frame and an event argument
 * carrying a success flag.
 */
namespace WindowsTutorial
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing.Drawing2D;
    using System.Threading;
    using System.Windows.Automation;
    using System.Windows.Forms;
    using ManagedWinapi;
    using ManagedWinapi.Windows;
    using Utility;
    using Utility.IO;
    using Clipboard = System.Windows.Forms.Clipboard;
    using Timer = System.Windows.Forms.Timer;

    public partial class ScriptParser
    {
        #region nested type: StackInfo

        internal partial class StackInfo
        {
            /// <summary>
            /// No start line means a top-level Section, a Function start gives Function, and a
            /// BlockStart defers to the type of its RefLine, so a BlockStart whose RefLine is a
            /// Loop yields Loop; any other start type throws a syntax error.
            /// </summary>
            private LineType GetBlockType()
            {
                if (BlockStartLine == null) return LineType.Section;
                if (BlockStartLine.Type == LineType.Function) return LineType.Function;
                if (BlockStartLine.Type == LineType.BlockStart) return BlockStartLine.RefLine.Type;
                throw new TutorialException("Invalid Block Type int Stack Frame: " + BlockStartLine, TutorialError.Syntax);
            }
        }

        #endregion

        /// <summary>
        /// The numeric values are the signed distances from the current line.
        /// </summary>
        private enum LineStep
        {
            Prev    = -1,
            Current = 0,
            Next    = 1
        }

        internal enum WaitType
        {
            TimeOut,
            Delay,
            Expression,
            Callback
        }

        /// <summary>
        /// Bits combine to choose which parts of the state are involved; All is -1, with every bit
        /// set, so it also covers any flag added later.
        /// </summary>
        [Flags]
        public enum ScriptStateInfo
        {
            None      = 0,
            StateFields = 1,
            Variables = 2,
            Stack     = 4,
            WaitConditions  = 8,
            All		  = -1
        }

        internal enum ResumeAction
        {
            Current,
            Play,
            Here,
            Next
        }

        /// <summary>
        /// Each member is a distinct bit, so a line can carry several types at once, and tests need
        /// bitwise checks rather than equality.
        /// </summary>
        [Flags]
        internal enum LineType
        {
            Code       = 1,
            Label      = 2,
            Section    = 4,
            Debug      = 8,
            BlockStart = 0x10,
            BlockEnd   = 0x20,
            SubSection = 0x40,
            Loop       = 0x80,
            Condition  = 0x100,
            Function   = 0x200,
            Return     = 0x400
        }
    }

    public class SuccessEventArgs : EventArgs
    {
        /// <summary>
        /// Success is set only here; the private setter keeps it fixed after construction.
        /// </summary>
        public SuccessEventArgs(bool success) { Success = success; }

        public bool Success { get; private set; }
    }
}
