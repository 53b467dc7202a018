/*
 * Describes one hotkey as a set of non-modifier keys plus Ctrl, Shift and Alt flags, together with
 * a caption, a description and the toolbar BarItems it applies to. FromString parses text such as
 * "Ctrl + Shift + S" into these fields and raises HotKeyChanged. ToString writes the same form
 * back. EqualsKeys compares only keys and modifiers, while Equals(object) also compares Controls,
 * Caption and Description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using NLog;

namespace Global.HotKeys
{
    public class HotKeyAction
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public Keys[] KeyCombination { get; set; }
        public bool CtrlPressed { get; set; }
        public bool ShiftPressed { get; set; }
        public bool AltPressed { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }

        public event EventHandler<HotKeyChangedEventArgs> HotKeyChanged;

        public List<BarItem> Controls { get; set; }
        public string DefaultHotKey { get; set; }

        public HotKeyAction()
        {
            Controls = new List<BarItem>();
        }

        public bool EqualsKeys(HotKeyAction action)
        {
            if (action == null)
                return false;
            return hotKeyActionsEquatlsKeys(this, action);
        }

        public void FromString(string input)
        {
            try
            {
                var args = new HotKeyChangedEventArgs {Action = this};
                // Parts are trimmed and empty parts dropped, so "Ctrl++S" and "Ctrl + S" parse the
                // same way.
                var parts = input.Split(new[] {"+"}, StringSplitOptions.RemoveEmptyEntries);

                // Flags are cleared before parsing. On an unknown key the method returns early:
                // flags already set by earlier parts stay set, KeyCombination keeps its old value,
                // and no event is raised.
                ShiftPressed = CtrlPressed = AltPressed = false;

                var keys = new List<Keys>();
                for (var i = 0; i < parts.Length; i++)
                {
                    var curKey = parts[i].Trim();
                    if (curKey == "Ctrl")
                        curKey = "Control";

                    // A part such as "1" becomes "D1", the Keys name for the top-row digit key.
                    int n;
                    // Если цифры - преобразуем в название клавиши
                    if (int.TryParse(curKey, out n))
                        curKey = "D" + curKey;

                    // Enum.TryParse is case-sensitive here, so "ctrl" or "shift" fail and stop
                    // parsing.
                    Keys key;
                    // Если в неопознанное значение параметра клавиши - выходим
                    if (!Enum.TryParse(curKey, out key))
                    {
                        Log.Debug(string.Format("Error in HotKeyAction.FromString: {0}", input));
                        return;
                    }

                    // Left, right and generic Shift and Control codes all become flags. Only
                    // Keys.Alt sets AltPressed, so "Menu" goes into KeyCombination.
                    if (key == Keys.Shift || key == Keys.ShiftKey || key == Keys.LShiftKey || key == Keys.RShiftKey)
                        ShiftPressed = true;
                    else if (key == Keys.Control || key == Keys.ControlKey || key == Keys.LControlKey || key == Keys.RControlKey)
                        CtrlPressed = true;
                    else if (key == Keys.Alt)
                        AltPressed = true;
                    else
                        keys.Add(key);
                }

                KeyCombination = keys.ToArray();

                OnHotKeyChanged(args);
            }
            catch (Exception e)
            {
                Log.DebugException("Error in HotKeyAction.FromString", e);
            }
        }

        protected virtual void OnHotKeyChanged(HotKeyChangedEventArgs e)
        {
            var handler = HotKeyChanged;
            if (handler != null) handler(this, e);
        }

        public override string ToString()
        {
            var res = "";
            if (CtrlPressed)
                res += "Ctrl + ";
            if (ShiftPressed)
                res += "Shift + ";
            if (AltPressed)
                res += "Alt + ";
            // Keys are joined with " + ", so Ctrl with S and D1 gives "Ctrl + S + D1". A null
            // KeyCombination adds nothing after the modifiers.
            res += string.Join(string.Format("{0}+{0}", " "), KeyCombination ?? new Keys[0]);
            return res;
        }

        public override bool Equals(object obj)
        {
            // Key equality goes through hotKeyActionsEquatlsKeys, so an action whose
            // KeyCombination is null never equals anything, not even itself.
            if (obj == null || !(obj is HotKeyAction))
                return false;

            // The Controls lists must have the same length and hold the same items by position.
            return hotKeyActionsEquatlsKeys(this, (HotKeyAction) obj) &&
                   Controls.Count == ((HotKeyAction) obj).Controls.Count &&
                   !Controls.Where((t, i) => t != ((HotKeyAction) obj).Controls[i]).Any() &&
                   Caption == ((HotKeyAction) obj).Caption && Description == ((HotKeyAction) obj).Description;
        }

        protected bool Equals(HotKeyAction other)
        {
            return Equals(KeyCombination, other.KeyCombination);
        }

        /// <summary>
        /// False if either action or key array is null, or if the lengths or any modifier flag
        /// differ. Otherwise the keys must match position by position, so Ctrl+A+B differs from
        /// Ctrl+B+A.
        /// </summary>
        private static bool hotKeyActionsEquatlsKeys(HotKeyAction first, HotKeyAction second)
        {
            return !(first == null || second == null || first.KeyCombination == null || second.KeyCombination == null ||
                     first.KeyCombination.Length != second.KeyCombination.Length ||
                     first.AltPressed != second.AltPressed || first.CtrlPressed != second.CtrlPressed ||
                     first.ShiftPressed != second.ShiftPressed) &&
                   !first.KeyCombination.Where((t, i) => t != second.KeyCombination[i]).Any();
        }
    }

    /// <summary>
    /// Raised by FromString after a successful parse. Action is the same object passed as the
    /// sender.
    /// </summary>
    public class HotKeyChangedEventArgs : EventArgs
    {
        public HotKeyAction Action { get; set; }
    }
}
