using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ManagedWinapi;

namespace WindowsTutorial
{
	/// <summary>
	/// A key with the modifier keys held with it, written as names joined by '+', such as
	/// "Ctrl+Shift+F11", "Shift+Escape" or "Win+D". A combination of modifiers alone ("Ctrl+Shift")
	/// has its last one as the key.
	/// </summary>
	public struct KeyCombination
	{
		public static readonly KeyCombination Empty = new KeyCombination();

		// The main key (a key code), the modifiers held with it (Control, Alt, Shift flags) and
		// whether a Windows key is held with it.
		private readonly Keys _key;
		private readonly Keys _modifiers;
		private readonly bool _win;

		private KeyCombination(Keys key, Keys modifiers, bool win)
		{
			_key = key;
			_modifiers = modifiers;
			_win = win;
		}

		public bool IsEmpty
		{
			get { return _key == Keys.None; }
		}

		/// <summary>
		/// Parses names joined by '+' (see <see cref="GetKeyFromName"/>); blank text gives Empty.
		/// </summary>
		/// <exception cref="FormatException">A name is unknown, or there is more than one non-modifier key.</exception>
		public static KeyCombination Parse(string text)
		{
			if (string.IsNullOrEmpty(text) || text.Trim().Length == 0)
				return Empty;

			Keys key = Keys.None, mods = Keys.None;
			bool win = false, keyIsModifier = false;
			foreach (string part in text.Split('+'))
			{
				Keys k = GetKeyFromName(part);
				Keys mod = ModifierOf(k);
				bool isWin = IsWinKey(k);
				if (mod == Keys.None && !isWin)
				{
					if (key != Keys.None && !keyIsModifier)
						throw new FormatException("More than one key in \"" + text + "\".");
					if (keyIsModifier)
						AddModifier(key, ref mods, ref win);
					key = k;
					keyIsModifier = false;
				}
				else if (key == Keys.None || keyIsModifier)
				{
					// Until a plain key comes, the last modifier stands as the key.
					if (keyIsModifier)
						AddModifier(key, ref mods, ref win);
					key = k;
					keyIsModifier = true;
				}
				else
					AddModifier(k, ref mods, ref win);
			}

			// The key's own modifier is not also held with it.
			mods &= ~ModifierOf(key);
			win &= !IsWinKey(key);
			return new KeyCombination(key, mods, win);
		}

		private static void AddModifier(Keys key, ref Keys mods, ref bool win)
		{
			if (IsWinKey(key))
				win = true;
			else
				mods |= ModifierOf(key);
		}

		/// <summary>
		/// The key code of a key name: a Keys name in any case ("F11", "Escape", "OemPeriod"), a single
		/// letter or digit ("a", "1"), or one of Ctrl/Control, Alt, Shift, Win/Windows, Esc, Del, Ins,
		/// PgUp, PgDn, Backspace.
		/// </summary>
		/// <exception cref="FormatException">The name is no key's.</exception>
		public static Keys GetKeyFromName(string name)
		{
			string n = (name ?? string.Empty).Trim();
			if (n.Length == 1)
			{
				char c = char.ToUpperInvariant(n[0]);
				if (c >= '0' && c <= '9')
					return Keys.D0 + (c - '0');
				if (c >= 'A' && c <= 'Z')
					return (Keys)c;
			}

			switch (n.ToLowerInvariant())
			{
				case "ctrl": case "control": return Keys.ControlKey;
				case "alt": return Keys.Menu;
				case "shift": return Keys.ShiftKey;
				case "win": case "windows": return Keys.LWin;
				case "esc": return Keys.Escape;
				case "del": return Keys.Delete;
				case "ins": return Keys.Insert;
				case "pgup": return Keys.PageUp;
				case "pgdn": return Keys.PageDown;
				case "backspace": return Keys.Back;
			}

			Keys key;
			// Only names: Enum.TryParse would also take numbers and comma lists.
			if (n.Length > 0 && char.IsLetter(n[0]) && n.IndexOf(',') < 0 && Enum.TryParse(n, true, out key)
				&& key != Keys.None && key != Keys.KeyCode && (key & ~Keys.KeyCode) == 0)
				return key;
			throw new FormatException("Unknown key name \"" + name + "\".");
		}

		/// <summary>
		/// The key codes that stand for the same key: for a modifier or Windows key, the generic code
		/// and those of either side; for any other key, the key itself.
		/// </summary>
		public static IEnumerable<Keys> GetAllForms(Keys key)
		{
			key &= Keys.KeyCode;
			switch (ModifierOf(key))
			{
				case Keys.Shift: return new[] { Keys.ShiftKey, Keys.LShiftKey, Keys.RShiftKey };
				case Keys.Control: return new[] { Keys.ControlKey, Keys.LControlKey, Keys.RControlKey };
				case Keys.Alt: return new[] { Keys.Menu, Keys.LMenu, Keys.RMenu };
			}
			if (IsWinKey(key))
				return new[] { Keys.LWin, Keys.RWin };
			return new[] { key };
		}

		/// <summary>
		/// The keys that the combination is made of.
		/// </summary>
		/// <param name="includeModifiers">Also list the modifier (and Windows) keys held with the key.</param>
		/// <param name="allForms">List every form of each key (see <see cref="GetAllForms"/>), not just the generic one.</param>
		public IEnumerable<Keys> GetAllKeysUsed(bool includeModifiers, bool allForms)
		{
			var keys = new List<Keys>();
			if (IsEmpty)
				return keys;

			var used = new List<Keys> { _key };
			if (includeModifiers)
			{
				if ((_modifiers & Keys.Control) != 0) used.Add(Keys.ControlKey);
				if ((_modifiers & Keys.Alt) != 0) used.Add(Keys.Menu);
				if ((_modifiers & Keys.Shift) != 0) used.Add(Keys.ShiftKey);
				if (_win) used.Add(Keys.LWin);
			}
			foreach (Keys k in used)
			{
				if (allForms)
					keys.AddRange(GetAllForms(k));
				else
					keys.Add(k);
			}
			return keys;
		}

		/// <summary>
		/// Tells whether a key that went down completes the combination: it is a form of the
		/// combination's key and the combination's modifiers are held.
		/// </summary>
		/// <param name="kc">The combination.</param>
		/// <param name="exact">Also require that no other modifier (nor Windows key) is held, so
		/// that "Escape" does not match Shift+Escape.</param>
		/// <param name="key">The key that went down.</param>
		/// <param name="async">Read the modifiers' state as of now rather than as of the key messages
		/// processed so far (as in an input hook, where the current message is not yet processed).</param>
		public static bool IsKeyPressed(KeyCombination kc, bool exact, Keys key, bool async)
		{
			if (kc.IsEmpty || !IsForm(kc._key, key & Keys.KeyCode))
				return false;
			return ModifiersHeld(kc, exact, async);
		}

		/// <summary>Tells whether the combination's key and modifiers are all down now.</summary>
		/// <param name="kc">The combination.</param>
		/// <param name="exact">Also require that no other modifier (nor Windows key) is held.</param>
		public static bool IsKeyPressed(KeyCombination kc, bool exact)
		{
			if (kc.IsEmpty || !IsDown(kc._key, true))
				return false;
			return ModifiersHeld(kc, exact, true);
		}

		/// <summary>The combination as names joined by '+', modifiers first ("Win+Ctrl+Alt+Shift+Key"); Empty gives "".</summary>
		public override string ToString()
		{
			if (IsEmpty)
				return string.Empty;
			var parts = new List<string>();
			if (_win) parts.Add("Win");
			if ((_modifiers & Keys.Control) != 0) parts.Add("Ctrl");
			if ((_modifiers & Keys.Alt) != 0) parts.Add("Alt");
			if ((_modifiers & Keys.Shift) != 0) parts.Add("Shift");
			switch (_key)
			{
				case Keys.ControlKey: parts.Add("Ctrl"); break;
				case Keys.Menu: parts.Add("Alt"); break;
				case Keys.ShiftKey: parts.Add("Shift"); break;
				case Keys.LWin: parts.Add("Win"); break;
				default: parts.Add(_key.ToString()); break;
			}
			return string.Join("+", parts.ToArray());
		}

		/// <summary>Whether the modifiers of the combination, other than its key, are held (and with exact, no others).</summary>
		private static bool ModifiersHeld(KeyCombination kc, bool exact, bool async)
		{
			var modifierKeys = new[] { Keys.ControlKey, Keys.Menu, Keys.ShiftKey, Keys.LWin };
			foreach (Keys mk in modifierKeys)
			{
				if (IsForm(kc._key, mk))
					continue;
				bool required = mk == Keys.LWin ? kc._win : (kc._modifiers & ModifierOf(mk)) != 0;
				bool down = IsDown(mk, async);
				if (required && !down)
					return false;
				if (exact && !required && down)
					return false;
			}
			return true;
		}

		/// <summary>Whether any form of the key is down.</summary>
		private static bool IsDown(Keys key, bool async)
		{
			foreach (Keys k in GetAllForms(key))
				if (KeyboardKey.IsKeyDown(k, async))
					return true;
			return false;
		}

		private static bool IsForm(Keys key, Keys candidate)
		{
			foreach (Keys k in GetAllForms(key))
				if (k == candidate)
					return true;
			return false;
		}

		private static bool IsWinKey(Keys key)
		{
			return key == Keys.LWin || key == Keys.RWin;
		}

		/// <summary>The modifier flag of a modifier key (either side), or None.</summary>
		internal static Keys ModifierOf(Keys key)
		{
			switch (key)
			{
				case Keys.ShiftKey: case Keys.LShiftKey: case Keys.RShiftKey: return Keys.Shift;
				case Keys.ControlKey: case Keys.LControlKey: case Keys.RControlKey: return Keys.Control;
				case Keys.Menu: case Keys.LMenu: case Keys.RMenu: return Keys.Alt;
				default: return Keys.None;
			}
		}
	}
}
