/*
 * Checks that Hotkey compares by key and modifier flags rather than by reference, and that it
 * renders as its modifiers and key joined by " + ".
 */
using System.Windows.Forms;
using Common.Keyboard;
using Xunit;

namespace BlackScreenDesktopWPF.Tests
{
    public class HotkeyTests
    {
        [Fact]
        public void HotkeysAreEqualByValueAndShowTheirCombination()
        {
            var ctrlAltF10 = new Hotkey(Keys.F10, HotkeyModifiers.Control | HotkeyModifiers.Alt);

            // The order in which the flags are combined doesn't matter, since Alt | Control is the
            // same value. The == and != operators also accept null on either side.
            Assert.True(ctrlAltF10 == new Hotkey(Keys.F10, HotkeyModifiers.Alt | HotkeyModifiers.Control));
            Assert.True(ctrlAltF10 != new Hotkey(Keys.F10, HotkeyModifiers.Control));
            Assert.True(ctrlAltF10 != new Hotkey(Keys.F11, HotkeyModifiers.Control | HotkeyModifiers.Alt));
            Assert.True(ctrlAltF10 != null);
            Assert.True((Hotkey)null == null);
            Assert.Equal("Ctrl + Alt + F10", ctrlAltF10.ToString());
            Assert.Equal("Shift + Win + A", new Hotkey(Keys.A, HotkeyModifiers.Shift | HotkeyModifiers.Windows).ToString());
        }
    }
}
