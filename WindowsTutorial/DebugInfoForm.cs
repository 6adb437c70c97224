/*
 * Shows one kind of information about a script parser in a small window, either as a three-column
 * grid of name, value and type or as monospaced text. The Inspect menu builds its items from
 * GetInfoTypeMenuItems, each tagged with a DebugInfoType. The caller then sets InfoType, Parser or
 * InspectObject and ShowAsGrid, and calls UpdateInfo whenever the parser changes. UpdateInfo fills
 * the grid from GetRows or the text box from GetText. Both of these branch on InfoType and, except
 * for InspectObject, give empty output when there is no parser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Utility;

namespace WindowsTutorial
{
    /// <summary>
    /// What a DebugInfoForm shows of a parser. The first four are the parts of the script state
    /// (ScriptParser.ScriptStateInfo); InspectObject is one value picked in the editor.
    /// </summary>
    public enum DebugInfoType
    {
        StateFields,
        Variables,
        Stack,
        WaitConditions,
        CompiledScript,
        InspectObject
    }

    /// <summary>
    /// A window of the debugger's Inspect menu: one kind of information about the attached
    /// parser, as a grid of name/value rows or as text, refreshed on every parser update.
    /// </summary>
    public class DebugInfoForm : Form
    {
        /// <summary>
        /// Both controls fill the form, and ShowAsGrid keeps exactly one of them visible.
        /// </summary>
        private readonly DataGridView _grid;
        private readonly TextBox _text;
        private DebugInfoType _infoType;
        private bool _showAsGrid;

        public DebugInfoForm()
        {
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            _grid.Columns.Add("Name", "Name");
            _grid.Columns.Add("Value", "Value");
            _grid.Columns.Add("Type", "Type");
            // The text is monospaced and unwrapped so each line of output stays on one row and
            // lines up with the others.
            _text = new TextBox
            {
                Dock = DockStyle.Fill,
                Multiline = true,
                ReadOnly = true,
                WordWrap = false,
                ScrollBars = ScrollBars.Both,
                Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9)
            };
            Controls.Add(_grid);
            Controls.Add(_text);
            Size = new System.Drawing.Size(450, 350);
            ShowInTaskbar = false;
            // These are set through the properties, not the fields, so the window title is filled
            // in and the grid is hidden before the form is first shown; the text box is the
            // starting view.
            InfoType = DebugInfoType.StateFields;
            ShowAsGrid = false;
        }

        /// <summary>One menu item per info type, its Tag the type, all raising the given click.</summary>
        public static ToolStripItem[] GetInfoTypeMenuItems(EventHandler click)
        {
            // Enum.GetValues orders by value, so the items follow the declared order of
            // DebugInfoType; the click handler reads the chosen type back from Tag.
            return Enum.GetValues(typeof(DebugInfoType)).Cast<DebugInfoType>()
                .Select(t => (ToolStripItem)new ToolStripMenuItem(GetTitle(t), null, click) { Tag = t })
                .ToArray();
        }

        private static string GetTitle(DebugInfoType type)
        {
            switch (type)
            {
                case DebugInfoType.StateFields: return "State";
                case DebugInfoType.WaitConditions: return "Wait Conditions";
                case DebugInfoType.CompiledScript: return "Compiled Script";
                case DebugInfoType.InspectObject: return "Inspect Object";
                // Variables and Stack fall through to their enum names.
                default: return type.ToString();
            }
        }

        public DebugInfoType InfoType
        {
            get { return _infoType; }
            // Only the title changes here; the contents stay as they were until UpdateInfo is
            // called.
            set
            {
                _infoType = value;
                Text = "Inspect: " + GetTitle(value);
            }
        }

        /// <summary>
        /// With no parser every view is empty except InspectObject, which does not read it.
        /// </summary>
        public ScriptParser Parser { get; set; }

        /// <summary>Rows of name, value and type when true; the text form when false.</summary>
        public bool ShowAsGrid
        {
            get { return _showAsGrid; }
            set
            {
                _showAsGrid = value;
                _grid.Visible = value;
                _text.Visible = !value;
            }
        }

        /// <summary>The value shown by the InspectObject type.</summary>
        public object InspectObject { get; set; }

        /// <summary>
        /// Grid rows are cleared and rebuilt in full on each call; the Type column shows the
        /// value's short type name, or "null".
        /// </summary>
        public void UpdateInfo()
        {
            if (ShowAsGrid)
            {
                _grid.Rows.Clear();
                foreach (var row in GetRows())
                    _grid.Rows.Add(row.Key, FormatValue(row.Value), row.Value == null ? "null" : row.Value.GetType().Name);
            }
            else
                _text.Text = GetText();
        }

        /// <summary>Shows the given parser's information (the debugger's parser may have been replaced).</summary>
        public void UpdateInfo(ScriptParser parser)
        {
            Parser = parser;
            UpdateInfo();
        }

        /// <summary>
        /// CompiledScript and InspectObject map to None, but GetText returns for both of them
        /// before it reads this.
        /// </summary>
        private ScriptParser.ScriptStateInfo StateInfo
        {
            get
            {
                switch (InfoType)
                {
                    case DebugInfoType.StateFields: return ScriptParser.ScriptStateInfo.StateFields;
                    case DebugInfoType.Variables: return ScriptParser.ScriptStateInfo.Variables;
                    case DebugInfoType.Stack: return ScriptParser.ScriptStateInfo.Stack;
                    case DebugInfoType.WaitConditions: return ScriptParser.ScriptStateInfo.WaitConditions;
                    default: return ScriptParser.ScriptStateInfo.None;
                }
            }
        }

        private string GetText()
        {
            if (InfoType == DebugInfoType.InspectObject)
                return FormatValue(InspectObject);
            if (Parser == null)
                return string.Empty;
            if (InfoType == DebugInfoType.CompiledScript)
                return (Parser.CompiledLines ?? new string[0]).Join("\r\n");
            // The line number shows as "-" while the parser is not active, since CurrentLineIndex
            // is only read when Active is true.
            return "Run state: {0}   Line: {1}\r\n".Fmt(Parser.RunState, Parser.Active ? Parser.CurrentLineIndex.ToString() : "-")
                + Parser.GetScriptStateInfo(StateInfo);
        }

        private IEnumerable<KeyValuePair<string, object>> GetRows()
        {
            if (InfoType == DebugInfoType.InspectObject)
                return GetObjectRows(InspectObject);

            // Every grid view apart from InspectObject needs a parser state, so with none the grid
            // stays empty, CompiledScript included.
            var state = Parser == null ? null : Parser.State;
            if (state == null)
                return new KeyValuePair<string, object>[0];

            switch (InfoType)
            {
                case DebugInfoType.StateFields:
                    // CurrentLineIndex is null while the parser is inactive, so both its Value and
                    // Type columns read "null".
                    return new[]
                    {
                        new KeyValuePair<string, object>("RunState", Parser.RunState),
                        new KeyValuePair<string, object>("CurrentLineIndex", Parser.Active ? (object)Parser.CurrentLineIndex : null)
                    }.Concat(TypeHelper.GetProperties(state, true));
                case DebugInfoType.Variables:
                    return state.Vars.ToList();
                case DebugInfoType.Stack:
                    // Frames are numbered from 0, and the one at CurrentStackIndex is prefixed
                    // with "> ", as in "> Frame 2"; each value is the frame's properties flattened
                    // into one string.
                    return state.StackFrames.Select((f, i) => new KeyValuePair<string, object>(
                        (i == state.CurrentStackIndex ? "> " : "") + "Frame " + i,
                        TypeHelper.GetProperties(f, true).Join("=", "; ")));
                case DebugInfoType.WaitConditions:
                    // The current line's wait comes first, followed by the async waits numbered
                    // from 0.
                    return new[] { new KeyValuePair<string, object>("Current Line Wait", state.ActiveLineWaitInfo) }
                        .Concat(state.WaitItems.Select((w, i) => new KeyValuePair<string, object>("Async Wait " + i, w)));
                case DebugInfoType.CompiledScript:
                    return (Parser.CompiledLines ?? new string[0]).Select((l, i) => new KeyValuePair<string, object>(i.ToString(), l));
            }
            // Reached only by a DebugInfoType value outside the declared ones.
            return new KeyValuePair<string, object>[0];
        }

        /// <summary>A dictionary by its entries, another list by its items, any other object by its properties and fields.</summary>
        private static IEnumerable<KeyValuePair<string, object>> GetObjectRows(object obj)
        {
            if (obj == null)
                return new KeyValuePair<string, object>[0];
            var dict = obj as IDictionary;
            if (dict != null)
                return dict.Keys.Cast<object>().Select(k => new KeyValuePair<string, object>(Convert.ToString(k), dict[k]));
            var list = obj as IEnumerable;
            // Strings are enumerable over their characters, so they are excluded here and end up
            // as a single Value row through IConvertible.
            if (list != null && !(obj is string))
                return list.Cast<object>().Select((v, i) => new KeyValuePair<string, object>("[" + i + "]", v));
            // Primitives, enums, DateTime and decimal implement IConvertible, so they show as one
            // row instead of being split into properties.
            if (obj is IConvertible)
                return new[] { new KeyValuePair<string, object>("Value", obj) };
            return TypeHelper.GetProperties(obj, true);
        }

        private static string FormatValue(object value)
        {
            if (value == null)
                return "null";
            var list = value as IEnumerable;
            // Strings are excluded so they print as themselves rather than as a brace list of
            // characters; other collections print as their items in braces, separated by ", ".
            if (list != null && !(value is string))
                return "{" + list.Cast<object>().Join(", ") + "}";
            return value.ToString();
        }
    }
}
