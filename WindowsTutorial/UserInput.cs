/*
 * Describes the user input a step waits for, either a mouse action or a set of keys, and tests
 * input-hook events against it. Parse reads the first argument as the input type, creates the
 * matching subclass and lets its SetProps read the remaining arguments. IsMatch returns false for
 * an event of the other kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ManagedWinapi;
using System.Windows.Forms;
using Utility;

namespace WindowsTutorial
{
	internal abstract class UserInput
	{
		public abstract bool IsMatch(InputHookEventArgs e);
		public UserInputType InputType
		{
			get
			{
				// Derived from the runtime subclass rather than stored.
				if (this is MouseInput) return UserInputType.Mouse;
				if (this is KeyInput) return UserInputType.Key;
				return UserInputType.None;
			}
		}

		public static UserInput Parse(string args)
		{
			return Parse(TutorialMethods.SplitArgs(args));
		}

		public static UserInput Parse(string[] args)
		{
			UserInput input;
			// args[0] must be present; any type other than Mouse or Key, including None, raises a
			// syntax TutorialException.
			UserInputType type = EnumHelper.Parse<UserInputType>(args[0]);
			if (type == UserInputType.Mouse)
			{
				MouseInput m = new MouseInput();
				m.SetProps(args);
				input = m;
			}
			else if (type == UserInputType.Key)
			{
				KeyInput k = new KeyInput();
				k.SetProps(args);
				input = k;
			}
			else
				throw new TutorialException("Invalid UserInputType: " + type, TutorialError.Syntax);

			return input;

		}
	}

	internal class MouseInput : UserInput
	{
		public MouseButtons Button;
		public MouseActions Action;
		/// <summary>
		/// Defaults to matching anywhere; IsMatch tests the event location against RectOrDefault.
		/// </summary>
		public RectItem Target = NamedRect.Everywhere;

		public override bool IsMatch(InputHookEventArgs e)
		{
			MouseHookEventArgs hea = e as MouseHookEventArgs;
			if (hea == null)
				return false;

			// Covers instances whose Action was assigned directly rather than through SetProps.
			if (!addedActions)
				AddSubActions();

			// Action is treated as bit flags, so one shared bit is enough: an expanded Click
			// matches a ButtonDown event with the same button inside the target.
			return (hea.Button == this.Button && (hea.Action & this.Action) != 0 && this.Target.RectOrDefault.Contains(hea.Location));
		}

		internal void SetProps(string[] args)
		{
			Button = EnumHelper.Parse<MouseButtons>(args.Try(1, "Left"));
			Action = EnumHelper.Parse<MouseActions>(args.Try(2, "Click"));
			AddSubActions();
		}

		private bool addedActions = false;
		private void AddSubActions()
		{
			// Only an exact Click or DoubleClick is widened, so a second call does nothing because
			// the widened value no longer equals either.
			if (Action == MouseActions.Click) Action |= MouseActions.ButtonDown |
				MouseActions.ButtonUp;
			if (Action == MouseActions.DoubleClick) Action |= MouseActions.Click |
				MouseActions.ButtonDown | MouseActions.ButtonUp;

			addedActions = true;
		}

		public override string ToString()
		{
			return "MouseInput {0} {1} Target: {2}".Fmt(Button, Action, Target.ToStringSafe("anywhere"));
		}
	}

	internal class KeyInput : UserInput
	{
		public System.Collections.Generic.ICollection<Keys> KeyList = null;

		/// <summary>All keys must be non-0. Keys.None is used for unused key values.</summary>
		public System.Collections.Generic.ICollection<Utility.Tuple<Keys, Keys>> KeyRangeList = null;

		public override bool IsMatch(InputHookEventArgs e)
		{
			KeyHookEventArgs hea = e as KeyHookEventArgs;
			if (hea == null)
				return false;

			Keys key = hea.Key;

			// A key matches if it is listed or lies within any range, bounds included, compared by
			// numeric Keys value.
			if (KeyList != null)
				foreach (Keys k in KeyList)
					if (key == k)
						return true;

			if (KeyRangeList != null)
				foreach (Utility.Tuple<Keys, Keys> t in KeyRangeList)
					if (key >= t.Item1 && key <= t.Item2)
						return true;

			return false;
		}

		public override string ToString()
		{
			return "KeyInput Keys: {0} Ranges: {1}".Fmt(KeyList == null ? "none" : ArrayAndListExtensions.Join(KeyList, ", "),
				KeyRangeList == null ? "none" : ArrayAndListExtensions.Join(KeyRangeList, ", ", t => t.Item1 + " to " + t.Item2));
		}

		internal void SetProps(string[] args)
		{
			HashSet<Keys> keys = new HashSet<Keys>();
			List<Utility.Tuple<Keys, Keys>> ranges = new List<Utility.Tuple<Keys, Keys>>();
			// args[1] is a comma-separated list: a group with '+' is a combination and contributes
			// every key it uses, one with '-' becomes a range, and any other is a single key with
			// all its forms; a group holding both signs is taken as a combination.
			string[] keyGroups = args[1].Split(',');
			foreach (string keyGroup in keyGroups)
			{
				if (keyGroup.IndexOf('+') != -1)
				{
					keys.UnionWith(KeyCombination.Parse(keyGroup).GetAllKeysUsed(true, true));
				}
				else if (keyGroup.IndexOf('-') != -1)
				{
					string from, to;
					keyGroup.Divide("-", out from, out to);
					var tuple = Utility.Tuple.New(
						KeyCombination.GetKeyFromName(from),
						KeyCombination.GetKeyFromName(to)
						);
					ranges.Add(tuple);
				}
				else
					keys.UnionWith(KeyCombination.GetAllForms(KeyCombination.GetKeyFromName(keyGroup)));
			}

			// Empty collections stay null, so IsMatch skips them and ToString prints "none".
			if (keys.Count != 0)
				this.KeyList = keys;

			if (ranges.Count != 0)
				this.KeyRangeList = ranges;
		}
	}
}
