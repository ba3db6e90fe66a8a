using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Common.Keyboard
{
    /// <summary>
    /// Registers global shortcuts with Windows on a hidden control's window, so they work from any
    /// program, and runs the action of a shortcut when Windows reports it pressed.
    /// </summary>
    public sealed class KeyboardHook : Control
    {
        private readonly Dictionary<int, Action> _actions = new Dictionary<int, Action>();

        public KeyboardHook()
        {
            CreateHandle();
        }

        /// <summary>
        /// Replaces whatever shortcut was registered under the id.
        /// </summary>
        public void Register(int id, Hotkey hotkey, Action action)
        {
            User32.UnregisterHotKey(Handle, id);
            _actions[id] = action;
            User32.RegisterHotKey(Handle, id, (uint)hotkey.Modifiers, (uint)hotkey.Key);
        }

        protected override void WndProc(ref Message message)
        {
            Action action;
            if (message.Msg == User32.WM_HOTKEY && _actions.TryGetValue(message.WParam.ToInt32(), out action))
            {
                action();
            }
            base.WndProc(ref message);
        }

        protected override void Dispose(bool disposing)
        {
            foreach (var id in _actions.Keys)
            {
                User32.UnregisterHotKey(Handle, id);
            }
            base.Dispose(disposing);
        }
    }
}
