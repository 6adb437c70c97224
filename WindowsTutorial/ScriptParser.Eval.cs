/*
 * Evaluation helpers for the script interpreter. They resolve UI automation elements from a
 * selector keyword and convert values. They read and write script variables stored in _state.Vars
 * under lowercase keys of the form "::name" (global) or "<context>::name" (local), and they show
 * modal and non-modal message boxes. They also resolve labels, sections and functions and move
 * execution between them. Jumps go through GetLabel, then GoToLabel, then ExitBlocksForJump to
 * unwind frames and blocks, and then SetNextLine. Calls push a frame in CallFunction and bind
 * parameters as locals; ReturnFromCall evaluates the return expression, pops the function block,
 * hands the values to the yield variables and resumes at the calling line.
 */
#define DEBUG

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Windows.Automation;
using System.Drawing;
using System.Diagnostics;
using ManagedWinapi.Windows;
using Utility;
using Utility.Accessibility;
using Utility.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
namespace WindowsTutorial
{
    partial class ScriptParser
    {
		/// <summary>
		/// Maps a selector keyword, matched case-insensitively, to an AccessItem. Keywords it does
		/// not recognise are used themselves as a search path with a null root. Most lookup
		/// failures return null, several after setting $uierr globally; the taskbar case throws
		/// instead.
		/// </summary>
		private object GetAutomationElement(string sType, object[] args)
		{
			// The first argument's text, or null when it yields null; the path, desktop, taskbar
			// and start-menu cases read null as "no path or filter".
			string path = args.Try<object>(0)?.ToString();

			try
			{
				switch (sType.ToLower())
				{
					case "focused": return AccessItem.Focused;
					case "active": return AccessItem.ActiveWindow;
					case "root": return AccessItem.Root;
					case "handle":
						return AccessItem.FromHandle(Cast<IntPtr>(args.Try<object>(0)));
					case "win":
						{
							// The second argument defaults to true when absent and is passed
							// through AsBool to ToWin.
							SystemWindow win = ToWin(args.Try<object>(0), false, AsBool(args.Try<object>(1, true)));
							if (win == null) return null;
							else return AccessItem.FromHandle(win.HWnd);
						}
					case "ctl":
						{
							SystemWindow win = ToWin(args.Try<object>(0), false);
							if (win == null) return null;
							AccessItem item = AccessItem.FromHandle(win.HWnd);
							if (item == null) return null;
							// Searches the window's accessibility tree using args[1] as the query;
							// args[1] is indexed directly, so that argument must be present.
							return item.Find(args[1].ToString());
						}
					case "ctlnn":
						{
							SystemWindow win = ToWin(args.Try<object>(0), false);
							if (win == null) return null;
							// Unlike "ctl", this resolves the control as a window through
							// _methods.FindCtl and then wraps the control's own handle.
							win = _methods.FindCtl(win, args[1].ToString());
							if (win == null) return null;
							return AccessItem.FromHandle(win.HWnd);
						}
					case "point": return AccessItem.FromPoint(Cast<Point>(args.Try<object>(0)));
					case "mouse": return AccessItem.FromPoint(Control.MousePosition);
					case "path": return AccessItem.Find(path, null);
					case "list":
						{
							AccessItem item = AccessItem.FromHandle(Cast<IntPtr>(args.Try<object>(0)));
							if (item == null) return null;
							return item.Find(">>UIItemsView");
						}
					case "desktop":
						SystemWindow desktopLV = _methods.DesktopListView;
						AccessItem desktopLV_AI = AccessItem.FromHandle(desktopLV.HWnd);
						if (path != null)
						{
							desktopLV_AI = desktopLV_AI.Find("Name='{0}' ControlType='list item'".Fmt(path));
							// On a miss desktopLV_AI becomes null, so the caller gets null with
							// the reason left in $uierr.
							if (desktopLV_AI == null) SetVar("$uierr", "The desktop item '{0}' could not be found.".Fmt(path), true, false, false);
						}
						return desktopLV_AI;
					case "taskbar":
						// Two known class paths from the root are tried in order, and the first
						// one that resolves wins.
						string[] taskbarPaths = new string[] {
									@"Shell_TrayWnd>ReBarWindow32>MSTaskSwWClass>MSTaskListWClass",
									@"Shell_TrayWnd>ReBarWindow32>'Rebar Band'>MSTaskSwWClass>MSTaskListWClass" };
						AccessItem taskbarLI = null;
						foreach (string s in taskbarPaths)
						{
							taskbarLI = AccessItem.Find(s, AccessItem.Root);
							if (taskbarLI != null) break;
						}
						if (taskbarLI == null)
						{
							// A missing taskbar is a runtime error here, unlike the other cases,
							// which return null.
							throw new TutorialException("The taskbar Ui element could not be found.", TutorialError.Runtime);
						}

						if (path != null)
						{
							// With a path, narrows to the item whose Name equals it, using the
							// control-type filter given in the query.
							taskbarLI = taskbarLI.Find("Name='{0}' ControlType='!~button|menu item'".Fmt(path));
							if (taskbarLI == null) SetVar("$uierr", "The taskbar item '{0}' could not be found.".Fmt(path), true, false, false);
						}
						return taskbarLI;
					case "startmenu":
						// The start menu window must both exist and be visible before its tree is
						// searched; otherwise $uierr explains which check failed.
						SystemWindow menu = _methods.FindWin("'Start menu'dv2controlhost");
						if (menu == null)
						{
							SetVar("$uierr", "The start menu window could not be found.", true, false, false);
							return null;
						}
						if (!menu.Visible)
						{
							SetVar("$uierr", "The start menu is not showing.", true, false, false);
							return null;
						}
						string[] startMenuPaths = new string[] {
									@"DV2ControlHost 'Start menu' > {Desktop NSCHost} > NamespaceTreeControl > SysTreeView32 'All Programs' > ControlType='tree view item'",
									@"DV2ControlHost 'Start menu' > {Desktop NSCHost} > NamespaceTreeControl 'All Programs' > SysTreeView32 'Favorites' > ControlType='tree view item'" };

						AccessItem treeViewItem = null;
						foreach (string s in startMenuPaths)
						{
							treeViewItem = AccessItem.Find(s, AccessItem.Root);
							if (treeViewItem != null) break;
						}
						if (treeViewItem == null)
						{
							SetVar("$uierr", "The start menu UI element could not be found.", true, false, false);
							return null;
						}

						// The path is split on backslashes, and each segment is looked up by Name
						// under the previous item. For "Accessories\Notepad", a missing "Notepad"
						// sets $uierr to "Missing start menu item: Accessories\Notepad" and
						// returns null. A null path returns the tree item itself.
						string[] pathParts = path == null ? new string[0] : path.Split('\\');
						string previousPath = string.Empty;
						foreach (string p in pathParts)
						{
							previousPath += @"\" + p;
							treeViewItem = treeViewItem.Find("Name='{0}'".Fmt(p));
							if (treeViewItem == null)
							{
								// previousPath always starts with a backslash, so Substring(1)
								// drops it for the message.
								SetVar("$uierr", "Missing start menu item: " + previousPath.Substring(1), true, false, false);
								break;
							}
						}
						return treeViewItem;
					default:
						return AccessItem.Find(sType, null);
				}
			}
			catch (ElementNotAvailableException) //Usually occurs when searching a window that just closed, so just ignore
			{
				return null;
			}
		}

		/// <summary>
		/// Overload for an exact argument count: the minimum and maximum are both set to required.
		/// </summary>
		private void VerifyFuncArgs(string func, Array a, int required) { VerifyFuncArgs(func, a, required, required); }
		private void VerifyFuncArgs(string func, Array a, int required, int max)
		{
			// With required 1 and max 3, an array of length 0 or 4 throws a syntax error; lengths
			// 1 to 3 pass.
			if (a.Length < required | a.Length > max) throw new TutorialException("Wrong number of arguments for function {0}. Required: {1} Max: {2}".Fmt(func, required, max), TutorialError.Syntax);
		}

		/// <summary>
		/// A relative source is resolved under Config.App.DocsFolder. The destination defaults to
		/// the same relative path under the user's Personal folder, and a relative destDir is also
		/// resolved there. Returns the destination directory actually used.
		/// </summary>
		private string CopyDocFolder(string sourceSubPath, string destDir = null, bool overwriteExistingFiles = false)
		{
			string sourcePath = sourceSubPath;
			if (!Path.IsPathRooted(sourcePath)) sourcePath = Path.Combine(Config.App.DocsFolder, sourcePath);

			if (destDir.IsEmpty()) destDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), sourceSubPath);
			else if (!Path.IsPathRooted(destDir)) destDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), destDir);

			// The source folder's existence is checked before PathTools.CopyFolder runs, so a
			// missing folder is reported as a TutorialException.
			if (!Directory.Exists(sourcePath))
				throw new TutorialException("Tutorial Folder \"{0}\" was not found in Documents folder: \"{1}\"".Fmt(sourcePath, Config.App.DocsFolder), TutorialError.Runtime);

			PathTools.CopyFolder(sourcePath, destDir, overwriteExistingFiles);
			return destDir;
		}

		/// <summary>
		/// Copies one file from the docs folder to the Personal folder under the same name,
		/// overwriting any existing copy, and returns the destination path.
		/// </summary>
		private string CopyUserDoc(string fileName)
		{
			string sourcePath = Path.Combine(Config.App.DocsFolder, fileName);
			string destPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName);

			if (!File.Exists(sourcePath))
				throw new TutorialException("User document \"{0}\" was not found in Documents folder: \"{1}\"".Fmt(fileName, Config.App.DocsFolder), TutorialError.Runtime);

			File.Copy(sourcePath, destPath, true);
			return destPath;
		}

		/// <summary>
		/// Returns true only when the file existed and File.Delete succeeded. Failures are written
		/// to debug output and reported as false rather than thrown.
		/// </summary>
		private bool DeleteUserDoc(string fileName)
		{
			string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName);
			if (File.Exists(file))
			{
				try
				{
					File.Delete(file);
					return true;
				}
				catch (Exception ex)
				{
					Debug.Print("Error deleting user doc: " + ex.Message);
				}
			}
			return false;
		}

		/// <summary>Convert variable to another object type.</summary>
		private DestType Cast<DestType>(object value)
		{
			// A value already of the requested type is returned unchanged; otherwise TypeHelper
			// converts it, and a null result becomes default(DestType), such as IntPtr.Zero for
			// the handle case.
			if (value is DestType) return (DestType)value;
			else
			{
				var rez = Cast(typeof(DestType), value);

				if (rez == null) return default(DestType);
				else return (DestType)rez;
			}
		}

		private object Cast(Type destType, object value)
		{
			try
			{
				// Any conversion exception is rethrown as a syntax-type TutorialException, with
				// the original kept as the inner exception.
				return TypeHelper.Cast(value, destType);
			}
			catch (Exception ex)
			{
				throw new TutorialException("Invalid cast: " + ex.Message, TutorialError.Syntax, ex);
			}
		}

        /// <summary>
        /// When _rexSingleScriptVar matches, the variable's object value is returned directly so
        /// that its type is kept. If that evaluation throws, the exception is swallowed and the
        /// code falls back to string substitution through ReplaceScriptVars.
        /// </summary>
        private object FillInVars(string code)
        {
            Match singleScriptVarMatch = _rexSingleScriptVar.Match(code);

            if (singleScriptVarMatch.Success)
            {
                try { return VarMatchEvaluatorObj(singleScriptVarMatch); }
                catch { }
            }

            return ReplaceScriptVars(code);
        }

        private object[] FillInVarsArr(string[] sArgs)
        {
            // The result has the same length and order as sArgs, and each element is filled in
            // independently.
            object[] oArgs = new object[sArgs.Length];

            for (int i = 0; i < sArgs.Length; i++)
                oArgs[i] = FillInVars(sArgs[i]);

            return oArgs;
        }

		private void ClearWaitVar(string name)
		{
			// Removes the wait only when the variable holds a WaitInfo; any other value, or none,
			// is ignored.
			WaitInfo wi = GetVarSimple(name, null) as WaitInfo;
			if (wi != null) wi.Remove();
		}

		private void UnsetVars(string[] varNameList)
		{
			foreach (string name in varNameList) UnsetVar(name); 
		}

		private void UnsetVar(string name, bool forceGlobal = false, bool forceLocal = false)
		{
			// Deletion goes through SetVar with deleteVar set, so the same global/local resolution
			// decides which key is removed.
			SetVar(name, null, forceGlobal, forceLocal, false, true);
		}

		private void SetVarList(string[] names, object value, bool forceGlobal, bool forceLocal, bool onlySetIfUndefined)
		{
			foreach (string name in names) SetVar(name, value, forceGlobal, forceLocal, onlySetIfUndefined);
		}

		private void SetVar(string name, object arg) { SetVar(name, arg, false, false, false); }
		///<param name="forceGlobal">Set variable in global namespace</param>
		///<param name="forceLocal">Set variable local to the current function or script</param>		
		private void SetVar(string name, object arg, bool forceGlobal, bool forceLocal, bool onlySetIfUndefined, bool deleteVar = false)
		{
            // A leading "?" is stripped, as in GetFullVarName, so "?x" and "x" name the same
            // variable.
            if (name.StartsWith("?")) name = name.Substring(1);

			// Storing a ScriptVar object breaks into the debugger; the assignment then continues
			// as normal.
			if (arg is ScriptVar)
				Debugger.Break();

            // Names containing varSeps are handled by GetVar through ParseExpr, so a dotted name
            // is not expected here.
            Utility.Diagnostics.Assert(name.IndexOf('.') == -1);

            name = name.ToLower();

			bool varExists;
			// Scope resolution for unqualified names. With context "Main" and name "X", the keys
			// are "::x" and "main::x". forceGlobal picks "::x". Otherwise, an existing "main::x"
			// wins, then an existing "::x". If neither exists, a new "main::x" is created.
			if (name.IndexOf("::") == -1)
			{
				string globPrefix = "::" + name, //global var
					   localPrefix = _state.VarContext.ToLower() + globPrefix;

				bool globalVarDef = _state.Vars.ContainsKey(globPrefix),
						localVarDef = _state.Vars.ContainsKey(localPrefix);

				bool saveToGlobal = (forceGlobal || (!forceLocal && !localVarDef && globalVarDef));
				// varExists refers only to the key chosen, so it decides correctly between
				// overwriting and adding.
				varExists = ((saveToGlobal && globalVarDef) || (!saveToGlobal && localVarDef));

				name = saveToGlobal ? globPrefix : localPrefix;
			}
			else
			{
				// A name already containing "::" is used as the full key as given, after
				// lowercasing.
				varExists = _state.Vars.ContainsKey(name);
			}

			// onlySetIfUndefined keeps an existing value unless it is an Undefined instance; a
			// variable that does not exist is still created.
			if (varExists && onlySetIfUndefined && !(_state.Vars[name] is Undefined)) return;

			if (deleteVar) _state.Vars.Remove(name);
			else
			{
				// An existing key is overwritten through the indexer; a new key is added.
				if (varExists) _state.Vars[name] = arg;
				else _state.Vars.Add(name, arg);
			}
		}

		private object SafeGetVar(string name, object defaultValue)
		{
			// The name is used as an exact key, with no "?" stripping, lowercasing or "::"
			// prefixing, so callers must pass the full key.
			return _state.Vars.GetOrDefault(name, defaultValue);
		}

		private object GetVar(string name)
        {
            // Any separator from varSeps makes the name an expression to evaluate; plain names go
            // straight to the variable table.
            if (name.IndexOfAny(varSeps) != -1) return ParseExpr(name);
            else return GetVarSimple(name);
        }

        /// <summary>
        /// Builds the storage key used by GetVarSimple. With context "f", "?Count" becomes "count"
        /// and then "f::count" if that key exists; otherwise it becomes "::count". No local key is
        /// tried when VarContext is empty. Names that already contain "::" are only lowercased.
        /// </summary>
        internal string GetFullVarName(string name)
        {
            if (name.StartsWith("?")) name = name.Substring(1);

            name = name.ToLower();

			if (name.IndexOf("::") == -1)
			{
				name = "::" + name;
                string localName = _state.VarContext.ToLower() + name;
                if(!_state.VarContext.IsEmpty() && _state.Vars.ContainsKey(localName)) return localName;
			}
			return name;
        }

        internal object GetVarSimple(string name)
        {
			name = GetFullVarName(name);

			// The message shows the resolved key, for example "::count", rather than the name as
			// written.
			if (!_state.Vars.ContainsKey(name)) throw new TutorialException("The variable \"{0}\" has not yet been set.".Fmt(name), TutorialError.Runtime);
			return _state.Vars[name];
        }

		/// <summary>
		/// Looks the type up first in the _types registry by exact name and otherwise through
		/// TypeHelper. Only parameterless construction through TypeDescriptor is supported; any
		/// argument throws NotImplementedException.
		/// </summary>
		private object CreateNewObject(string typeName, object[] args)
        {
			Type visType;
			if(_types.ContainsKey(typeName)) visType = _types[typeName];
			else visType = TypeHelper.GetType(typeName, true, true, false);		

            if (args == null || args.Length == 0) return TypeDescriptor.CreateInstance(null, visType, null, null);
            else throw new NotImplementedException("Constructors with parameters are not yet implemented.");
        }

        private bool ParseScriptTest(string expr)
        {
            // Evaluates the expression with ParseExpr and converts the result to a boolean through
            // AsBool.
            return AsBool(ParseExpr(expr, false)); 
        }

		/// <summary>
		/// The arguments are, by position, the text, then an optional icon, title and button set.
		/// An empty title falls back to the script title, the icon defaults to Information and the
		/// buttons default to OK. The icon and button arguments are parsed as enum names.
		/// </summary>
		private DialogResult ShowMessage(string[] args)
        {
            try
            {
                var text = args[0];

				var sIcon = args.Try<string>(1);
				var sTitle = args.Try<string>(2);				
				var sButtons = args.Try<string>(3);

				sTitle = sTitle.IfEmpty(_state.ScriptTitle);
				var icon = EnumHelper.Parse<MessageBoxIcon>(sIcon.IfEmpty("Information"));
				var buttons = EnumHelper.Parse<MessageBoxButtons>(sButtons.IfEmpty("OK"));
				
				// Turns the literal two-character sequences \n and \t written in script text into
				// a real newline and tab.
				text = text.Replace("\\n", "\n").Replace("\\t", "\t");

				return TutorialMessageBox.Show(text, sTitle, buttons, icon);
            }
            catch (Exception ex)
			{ 
				// Every failure, including a missing text argument or an unknown enum name,
				// becomes a syntax error.
				throw new TutorialException("Invalid 'Message' parameters. Error: " + ex.Message, TutorialError.Syntax, ex); 
			}
        }

        /// <summary>
        /// Shows the box without blocking and returns a Callback WaitInfo that is stored in the
        /// form's Tag. When the form closes, $DialogResult is set globally and the waiting line
        /// completes, with success only for an OK result. Removing the WaitInfo closes every open
        /// form tagged with it, and each close raises FormClosed in turn.
        /// </summary>
        private WaitInfo ShowMessageNonModal(string[] args)
        {
            try
            {
                var text = args[0];

				var sIcon = args.Try<string>(1);
				var sTitle = args.Try<string>(2);
				var sButtons = args.Try<string>(3);

				sTitle = sTitle.IfEmpty(_state.ScriptTitle);
				var icon = EnumHelper.Parse<MessageBoxIcon>(sIcon.IfEmpty("Information"));
				var buttons = EnumHelper.Parse<MessageBoxButtons>(sButtons.IfEmpty("OK"));

				text = text.Replace("\\n", "\n").Replace("\\t", "\t");

				var msgBox = new TutorialMessageBox();
				msgBox.SetupForShow(text, sTitle, buttons, icon, MessageBoxDefaultButton.Button1);
				var wi = new WaitInfo() { WaitType = WaitType.Callback };
				msgBox.Tag = wi;
				msgBox.FormClosed += (s, e) =>
				{
					Form form = s as Form;
					SetVar("$DialogResult", form.DialogResult, true, false, false);
					LineCompletedAsync(form.Tag as WaitInfo, form.DialogResult == DialogResult.OK);
				};
				wi.Removed += (sender, e) =>
				{
					// OpenForms is copied with ToArray before any form is closed, because closing
					// a form changes that collection.
					foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Tag == wi).ToArray()) form.Close();
				};
				// The box is made topmost and forced to the foreground so that it is not hidden
				// behind the application the tutorial is driving.
				msgBox.TopMost = true;
				msgBox.Show();
				SystemWindow.ForegroundWindow = new SystemWindow(msgBox);
				return wi;
            }
            catch (Exception ex)
            {
                throw new TutorialException("Invalid 'Message' parameters. Error: " + ex.Message, TutorialError.Syntax, ex);
            }
        }
		
		/// <summary>
		/// Shortcut for a global-or-relative lookup that returns null instead of throwing when
		/// nothing is found.
		/// </summary>
		private ScriptLine GetLabel(string label) { return GetLabel(label, false); }
		/// <summary>
		/// Inside a function, label "loop" in function "Foo" is first looked up as "foo:loop" and
		/// then as the global "loop". The target found is rejected when it lies in another
		/// function, or in the same section at a deeper level than fromLine.
		/// </summary>
		private ScriptLine GetLabel(string label, bool showNotFoundError, ScriptLine fromLine)
		{
			ScriptLine target;
			// If we're currently inside a function we will check if there is a local label matching the label with the function name prefix.
            if (fromLine.Section.Type == LineType.Function)
            {
                string prefix = (fromLine.Section as FunctionDef).Name.ToLower();
				string localLabel = prefix + ':' + label;
                target = GetLabel(localLabel, false) ?? GetLabel(label, showNotFoundError);
            }
            else target = GetLabel(label, showNotFoundError);

			// Verify that the destination label is inside the current or global namespace
			if(target != null)
			{
				if (target.Section.Type == LineType.Function && fromLine.Section != target.Section)
					throw new TutorialException("Cannot jump to a label defined in a different Function.", TutorialError.Syntax);
				if (fromLine.Section == target.Section && fromLine.Level < target.Level)
					throw new TutorialException("Cannot jump to a label defined in a deeper nesting level.", TutorialError.Syntax);
            }
			return target;
		}

		
		
        /// <summary>
        /// Labels starting with "~" are relative: "~" alone means current, "~2" casts the number to
        /// a LineStep, and other text is parsed as a LineStep name. Only the named form throws when
        /// nothing is found; the numeric form returns null. Other labels are looked up lowercased
        /// in _state.Labels.
        /// </summary>
        private ScriptLine GetLabel(string label, bool showNotFoundError)
        {
            label = label.ToLower();

            ScriptLine line = ActiveLine; //Used for labels relative to current line

            if (label.StartsWith("~"))
            {
                string step = label.Mid(1).Trim();
                if(step.IsEmpty()) step = "current";

                if(TypeHelper.IsNumeric(step)) return GetLabelRelative(line, (LineStep)int.Parse(step), LineType.Section);
                else{
					ScriptLine target = GetLabelRelative(line, EnumHelper.Parse<LineStep>(step), LineType.Section);
					if(target == null && showNotFoundError) throw new TutorialException("Relative Label not found: " + step, TutorialError.Syntax);
					return target;
				}
            }
            else if(_state.Labels.ContainsKey(label)) return _state.Labels[label];
            else if (showNotFoundError) throw new TutorialException("Label not found: " + label, TutorialError.Syntax);

            return null;
        }

        /// <remarks>When Step is 'Current' the containing Section is returned regardless of type value.
        /// Only the containing Section and the Labels are searched to find nearby sections</remarks>
        private ScriptLine GetLabelRelative(ScriptLine relativeToLine, LineStep step, LineType includeTypes)
        {
            // Relative navigation works only from code whose containing label is a Section.
            if (relativeToLine.Section.Type != LineType.Section) throw new TutorialException("Relative labels (such as ~, ~next, ~prev etc) cannot be used in code within a {0}".Fmt(relativeToLine.Section.Type), TutorialError.Syntax);
			
            if (step == LineStep.Current) return relativeToLine.Section;
            else
            {
				// The candidates are Section labels, top-level only unless includeTypes contains
				// SubSection, in the enumeration order of _state.Labels.Values. With candidates A,
				// B and C and the current section B at index 1, a step of 1 gives C and a step of
				// 2 lands on index 3 and returns null.
				var sections = _state.Labels.Values.Where(l=> l.Type == LineType.Section && (l.Level == 0 || (includeTypes & LineType.SubSection)!=0)).ToArray();

                int index = Array.IndexOf(sections, relativeToLine.Section);
                Utility.Diagnostics.Assert(index != -1, "All script lines should have a valid section property that references a label in the _state.Labels collection.");

                index += (int)step;
                if (index > -1 & index < sections.Length) return sections[index];
                else return null;
            }
        }

        
        /// <summary>Tries (but does not guarantee) to find beginning and end of a Section block.</summary>
        /// <returns>Returns false if the label was not formatted correctly (and the output variables are set to null).
        /// If the label was formatted correctly (and it therefore must be a section)
        /// it is possible that the sectionEnd will not be defined (meaning the section continues until the end of the script).</returns>
        /// <remarks>Section blocks begin at the section label and end at the beginning of the next section or the end of the script.</remarks>
        private bool GetSectionBody(ScriptLine line, out ScriptLine sectionStart, out ScriptLine sectionEnd)
        {
            if (line.Section.Type == LineType.Section)
            {
                sectionStart = line.Section;
                sectionEnd = sectionStart.EndLine;
                return true;
            }
            else
            {
                sectionStart = sectionEnd = null;
                return false;
            }
        }

        
        ///<param name="funcDef">If the specified line is a function and a FunctionDef exists, this variable is set to the FunctionDef.</param>
        private bool GetFunctionBody(ScriptLine line, out ScriptLine funcDef, out ScriptLine finalReturn)
        {
            // On success, finalReturn is the function's EndLine; otherwise both outputs are null.
            if (line.Section.Type == LineType.Function)
            {
                funcDef = line.Section;
                finalReturn = funcDef.EndLine;
                return true;
            }
            else
            {
                funcDef = finalReturn = null;
                return false;
            }
        }

		/// <summary>
		/// The line's data is first copied into a new FunctionDef and then the signature is parsed.
		/// "function Add(?a, ?b=2)" gives Name "Add", ParamNames ["a","b"] and DefaultArgs
		/// [null,"2"]. Default values stay as text and are evaluated by ParseExpr only when a call
		/// leaves that argument out.
		/// </summary>
		private FunctionDef ParseFuncDef(ScriptLine line)
		{
			FunctionDef funcDef = new FunctionDef();
			TypeHelper.Clone(line, funcDef);

			string funcRegex = @"(function\s+)?(?<name>\w+)\s*\(" + @"(\?(?<args>\w+(\s*=\s*[^,]+)?)(\s*,)?\s*)*" + @"\)";
			string argRegex = @"(?<name>\w+)(\s*=\s*(?<def>[^,]+))?";

			// Regex.Match is not anchored, so the signature can appear anywhere in the line's
			// code.
			Match m = Regex.Match(line.Code, funcRegex, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
			if (!m.Success) throw new TutorialException("The Function definition at {0} is malformed.".Fmt(FmtLine(line, true)), TutorialError.Syntax);

			var args = m.Groups["args"].Captures;
			funcDef.Name = m.Groups["name"].Value;
			funcDef.ParamNames = new string[args.Count];
			funcDef.DefaultArgs = new string[args.Count];

			for (int i = 0; i < args.Count; i++)
			{
				m = Regex.Match(args[i].Value, argRegex);
				funcDef.ParamNames[i] = m.Groups["name"].Value;
				if (m.Groups["def"].Success) funcDef.DefaultArgs[i] = m.Groups["def"].Value;
				else funcDef.DefaultArgs[i] = null;
			}
			return funcDef;
		}

        /// <summary>
        /// Leading colons are removed, and the line is then divided at a colon, space, bracket or
        /// parenthesis, with the first part kept as the name. For example, "::Start: x" gives
        /// "Start".
        /// </summary>
        private string ParseLabelName(string line)
        {
            line = line.TrimStart(':');

            string labelName, rem;
            line.Divide(": [(".ToCharArray(), out labelName, out rem);

			if (labelName.IsEmpty()) throw new TutorialException("Invalid or missing label.", TutorialError.Syntax);
            return labelName;
        }

        private void GoToLabel(ScriptLine fromLine, ScriptLine gotoLine)
        {
            // Only Label and Section lines are valid targets; a function can be entered only
            // through a call.
            if (gotoLine.Type != LineType.Label & gotoLine.Type != LineType.Section) throw new TutorialException("Goto,Redo,OnError, and Timeout statements can only be used for Labels or Sections, not Functions or other statements.", TutorialError.Syntax);

            // A null fromLine means the jump starts from the active line.
            fromLine = (fromLine == null ? ActiveLine : fromLine);

            //Exit blocks for jump
            ExitBlocksForJump(fromLine, gotoLine, true);

            SetNextLine(gotoLine); //(-1 because it is incremented after the run loop iteration that calls this)
        }

        /// <summary>Calls Return until NextLine is the same as the gotoLine</summary>
        private void ExitBlocksForJump(ScriptLine fromLine, ScriptLine gotoLine, bool clearRelevantWaitInfo)
        {
			// Jumping out of a function into another section pops block levels with ExitBlock,
			// including function frames, walking up calling lines. The walk stops once a caller
			// lies in the target's section or the frame level reaches 0. If the target is in a
			// function that is not on that call chain, the jump is refused.
			if (fromLine.Section.Type == LineType.Function && fromLine.Section != gotoLine.Section)
			{
				do
				{
					ScriptLine callingSite = _state.Frame.CallingLine;

					if (_state.Frame.Level != 0) ExitBlock(false, true, clearRelevantWaitInfo);
					if (callingSite != null)
					{
						fromLine = callingSite;
						if (callingSite.Section == gotoLine.Section) break;
					}
				} while (_state.Frame.Level > 0);

				if (gotoLine.Section.Type == LineType.Function & !(fromLine.Section == gotoLine.Section))
					throw new TutorialException("Cannot jump to a label defined in a different Function (that is not in the current call chain).", TutorialError.Syntax);
			}

			if (fromLine.Section == gotoLine.Section)
			{
				// Within one section, a target nested deeper than the jump source is refused.
				if (fromLine.Level < gotoLine.Level) throw new TutorialException("Cannot jump to a label defined at a deeper nesting level than the goto statement.", TutorialError.Syntax);

				bool exitCalled;
				do
				{
					// The && operator ensures ExitBlock runs only while the innermost open block
					// starts deeper than the target; the loop ends once that no longer holds or
					// ExitBlock reports that nothing was exited.
					exitCalled = _state.Frame.BlockStartLine != null && _state.Frame.BlockStartLine.Level > gotoLine.Level && ExitBlock(false, false, false);

				} while (exitCalled); //While Exit Blocks are found closing

				ResetWaitInfoForJump(fromLine, gotoLine);
			}
			else
			{
				// Crossing into a different section closes all non-function blocks and clears
				// every pending wait, not only the waits tied to the blocks left.
				ExitAllSubBlocks(true, false);
				ResetAllWaits();
			}
		}

        private ScriptLine GetResumeLine()
        {
            // Current and Play return null, meaning no jump is needed. Here returns the stored
            // resume line, and Next returns the line after it by index in _codeLines.
            switch (_state.ResumeAction)
            {
                case ResumeAction.Current:
                case ResumeAction.Play:
                    return null;
                case ResumeAction.Here:
                    return _state.ResumeLine;
                case ResumeAction.Next:
                    return _codeLines[_state.ResumeLine.LineIndex + 1];
                default:
                    throw new InvalidOperationException("Resume action unknown: " + _state.ResumeAction);
            }
        }

        private void PrepareForResume()
        {
            // Only unwinds blocks toward the resume target; it does not move the current line.
            ScriptLine resumeLine = GetResumeLine();
            if (resumeLine != null)
            {
                ExitBlocksForJump(ActiveLine, resumeLine, true);
            }
        }

        private void ReturnFromCall(ScriptLine returnStatementLine)
        {
            // Sub-blocks are closed first so that the frame's innermost block is the function
            // itself, which is asserted before that block is exited.
            ExitAllSubBlocks(false, false); //We do not want to clear relevant wait info (such as oneClickWaitEvent and RunMacros) because it would prevent RunMacros from being persistent outside the function/macro where it was created.

            //Restore to previous line index and Pop()
            ScriptLine callingLine = _state.Frame.CallingLine;
            // The calling line and the yield variables are read from the frame before ExitBlock
            // leaves the function.
            string funcYieldVars = _state.Frame.FunctionYieldVars;

            if (callingLine == null) throw new TutorialException("Cannot process Return statement because \"Call\" has not been used to store a return-to line.", TutorialError.Syntax);

            ScriptLine s = returnStatementLine;
            object[] funcResult = null;
            if (!s.Code.StartsWith("*")) //*n statements don't actually return a value, just an exit code which is checked if funcResult is null.
            {
                // The first six characters, the return keyword, are skipped, and the rest is
                // evaluated as the return expression.
                string valueStr = s.Code.Mid(6).Trim();
                if (valueStr.NotEmpty()) //Set function yield values if a return expression exists
                {
                    object returnValue = ParseExpr(valueStr);
                    // An array result supplies several yield values in order; any other result is
                    // wrapped as a single value.
                    if (returnValue is object[]) funcResult = (object[])returnValue;
                    else funcResult = new object[] { returnValue };
                }
            }

            Utility.Diagnostics.Assert(_state.Frame.BlockStartLine.Type == LineType.Function);
            ExitBlock(false, true, true);
            // Surrounding brackets, quotes or parentheses are removed from the yield list before
            // it is split on commas, so "[a,b]" gives a and b.
            if (funcYieldVars != null) SetFunctionYieldValues(funcYieldVars.DeQuote(true, "[]\"\"()".ToCharArray()).Split(','), funcResult);

            // The calling line itself, not the line before it, becomes current, so after the run
            // loop's increment execution continues after the call.
            SetCurrentLine(callingLine);
        }

		private void ExitAllSubBlocks(bool includeFunctions, bool clearWaitsOnFunctionExit)
		{
			// Keeps exiting blocks until ExitBlock reports that none remained to exit.
			do { } while (ExitBlock(false, includeFunctions, clearWaitsOnFunctionExit));
		}

        private void SetCurrentLine(int lineNum)
        {
            _currentLine = lineNum;
			// If the interpreter is idle, setting the line also restarts the run.
			if(!Processing) ContinueRun(true);
        }

		/// <summary>Does not prevent script from stopping if it is in the Run() loop</summary>
        private void SetCurrentLine(ScriptLine line)
        {
            SetCurrentLine(line.LineIndex);
        }

		/// <summary>Does not prevent script from stopping if it is in the Run() loop</summary>
        private void SetNextLine(ScriptLine line)
        {
            // For a target at index 10 this stores 9, so the target itself is the next line to
            // execute.
            SetCurrentLine(line.LineIndex - 1);
        }

        private void CallFunction(ScriptLine callingLine, ScriptLine funcStatement, object[] funcArgs, string yieldVars)
        {
            FunctionDef func = funcStatement as FunctionDef;
            if (func == null) throw new TutorialException("The specified script line is not a function: " + FmtLine(funcStatement), TutorialError.Syntax);

            // The frame is pushed before parameters are bound, so SetVar with forceLocal writes
            // them under the VarContext that is current after PushStack.
            PushStack(func);
			string[] paramNames = func.ParamNames;
			string[] defaultArgs = func.DefaultArgs;

			if (paramNames.Length < funcArgs.Length)
			{
				throw new TutorialException("Too many arguments passed to function {0}. Passed: {1} Expected: {2}".Fmt(func.Name, funcArgs.Length, paramNames.Length), TutorialError.Syntax);
			}

			// A missing argument, or one passed explicitly as Empty, takes its default expression;
			// without a default it is an error. For (?a, ?b=2), the call [5] gives a=5 and b=2,
			// while the call [] fails on a.
			for (int i = 0; i < paramNames.Length; i++)
			{
				object arg = Empty.Default;
				string defaultArg = defaultArgs[i];

				if (i < funcArgs.Length) arg = funcArgs[i];
				if (arg is Empty)
				{
					if (defaultArg == null) throw new TutorialException("Wrong number of arguments passed to function {0}. Passed: {1} Expected: {2}".Fmt(func.Name, funcArgs.Length, paramNames.Length), TutorialError.Syntax);
					arg = ParseExpr(defaultArg);
				}

				SetVar(paramNames[i], arg, false, true, false);
			}

            // The calling line and yield variables are stored in the new frame for ReturnFromCall
            // to read.
            _state.Frame.CallingLine = callingLine;
            _state.Frame.FunctionYieldVars = yieldVars;

            // Execution continues at the Function statement itself.
            SetNextLine(funcStatement);
        }

        private void CallUserFunction(ScriptLine callingLine, string funcName, object[] funcArgs, string yieldVars)
        {
            // The lookup throws when the name is not found; a match that is not a FunctionDef with
            // Function type is rejected.
            FunctionDef func = GetLabel(funcName.ToLower(), true) as FunctionDef;
            if (func == null || func.Type != LineType.Function) throw new TutorialException("The Call statement can only be used for Functions, not Labels, Sections or other statements.", TutorialError.Syntax);

            CallFunction(callingLine, func, funcArgs, yieldVars);            
        }

        private void GoToNamedLabel(ScriptLine fromLine, string label)
        {
            // The label is resolved relative to fromLine, or the active line when fromLine is
            // null, so labels local to the current function are preferred.
            ScriptLine s = GetLabel(label.ToLower(), true, fromLine ?? ActiveLine);
            GoToLabel(fromLine, s);
        }
    }
}
