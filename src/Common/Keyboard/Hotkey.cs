using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Input;
using InputKey = System.Windows.Input.Key;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace Common.Keyboard
{
    /// <summary>
    /// Modifier flags with the values RegisterHotKey takes (the same as WPF's ModifierKeys).
    /// </summary>
    [Flags]
    public enum HotkeyModifiers
    {
        None = 0,
        Alt = 1,
        Control = 2,
        Shift = 4,
        Windows = 8,
    }

    /// <summary>
    /// A key combination: one key and its modifiers. Two hotkeys are equal when both are the same.
    /// </summary>
    public sealed class Hotkey : IEquatable<Hotkey>
    {
        public Hotkey(Keys key, HotkeyModifiers modifiers)
        {
            Key = key;
            Modifiers = modifiers;
        }

        public Keys Key { get; }

        public HotkeyModifiers Modifiers { get; }

        /// <summary>
        /// The combination of a key press, or null when the pressed key is a modifier alone. With
        /// Alt held WPF reports Key.System and the real key in SystemKey.
        /// </summary>
        public static Hotkey CreateFromKeyEventArgs(KeyEventArgs eventArgs)
        {
            var key = eventArgs.Key == InputKey.System ? eventArgs.SystemKey : eventArgs.Key;
            switch (key)
            {
                case InputKey.LeftCtrl:
                case InputKey.RightCtrl:
                case InputKey.LeftAlt:
                case InputKey.RightAlt:
                case InputKey.LeftShift:
                case InputKey.RightShift:
                case InputKey.LWin:
                case InputKey.RWin:
                    return null;
            }
            return new Hotkey((Keys)KeyInterop.VirtualKeyFromKey(key), (HotkeyModifiers)eventArgs.KeyboardDevice.Modifiers);
        }

        /// <summary>
        /// For example "Ctrl + Alt + F10".
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string>();
            if (Modifiers.HasFlag(HotkeyModifiers.Control))
            {
                parts.Add("Ctrl");
            }
            if (Modifiers.HasFlag(HotkeyModifiers.Alt))
            {
                parts.Add("Alt");
            }
            if (Modifiers.HasFlag(HotkeyModifiers.Shift))
            {
                parts.Add("Shift");
            }
            if (Modifiers.HasFlag(HotkeyModifiers.Windows))
            {
                parts.Add("Win");
            }
            parts.Add(Key.ToString());
            return string.Join(" + ", parts);
        }

        public bool Equals(Hotkey other) => !(other is null) && Key == other.Key && Modifiers == other.Modifiers;

        public override bool Equals(object obj) => Equals(obj as Hotkey);

        public override int GetHashCode() => ((int)Key * 16) ^ (int)Modifiers;

        public static bool operator ==(Hotkey left, Hotkey right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(Hotkey left, Hotkey right) => !(left == right);
    }
}
