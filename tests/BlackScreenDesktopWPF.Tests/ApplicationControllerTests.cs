/*
 * Drives the application controller through recording doubles of App, its black windows and its
 * countdown window, then checks what each double was asked to do. xUnit builds a new instance per
 * test, so each test gets a fresh controller with two registered windows over a temp data folder,
 * and Dispose removes both. Photo behaviour is set up by writing a photo list and photo files into
 * that folder. Shortcut and tray behaviour are reached through the controller's private keyboard
 * hook and tray icon by reflection. Dispatched work runs at once, so results can be asserted
 * straight after each call.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Common;
using Common.Keyboard;
using Xunit;

namespace BlackScreenDesktopWPF.Tests
{
    /// <summary>
    /// The controller as App.OnStartup joins it: created with the application and the countdown
    /// window, then one main window and one more registered.
    /// </summary>
    public class ApplicationControllerTests : IDisposable
    {
        private readonly TestApplication _application = new TestApplication();
        private readonly TestCountdownWindow _countdownWindow = new TestCountdownWindow();
        private readonly ApplicationController _controller;
        private readonly TestWindow _mainWindow;
        private readonly TestWindow _otherWindow;

        public ApplicationControllerTests()
        {
            // Tags and the minimum wait are reset in the shared saved settings, which can still
            // hold values saved by other tests. An empty tag list and a zero wait let any photo be
            // picked and any hide go through.
            _application.Settings.Tags = new string[0];
            _application.Settings.SecondsToWaitBeforeHideBlackScreen = 0;
            _controller = new ApplicationController(_application, _countdownWindow);
            _mainWindow = new TestWindow(_controller, true);
            _otherWindow = new TestWindow(_controller, false);
            // Both windows cover the primary screen, but only the first is marked main; the tray
            // test relies on this when it checks that only the main window opens settings.
            _controller.Register(Screen.PrimaryScreen, _mainWindow);
            _controller.Register(Screen.PrimaryScreen, _otherWindow);
        }

        public void Dispose()
        {
            // Disposing takes the controller's tray icon down, as the tray test checks. The folder
            // made for this instance is then deleted recursively, with everything the test wrote
            // into it.
            _controller.Dispose();
            Directory.Delete(_application.LocalApplicationDataPath, true);
        }

        /// <summary>
        /// Builds a new array on each read, so a check can be asserted of both windows at once.
        /// </summary>
        private TestWindow[] Windows => new[] { _mainWindow, _otherWindow };

        /// <summary>
        /// The list as App copies it at first launch: relative addresses, photos beside it.
        /// </summary>
        private void WritePhotoList(bool withPhotoFiles = true)
        {
            // Each line holds the photo file, thumbnail, a third address, owner, title and
            // comma-separated tags. The paths are relative, and the tests expect them to be
            // resolved against the data folder. Passing false writes only the list, so fetching
            // either photo fails.
            Directory.CreateDirectory(_application.DataFolderPath);
            File.WriteAllLines(Path.Combine(_application.DataFolderPath, "FlickrImages.txt"), new[]
            {
                "a.png|a_small.png|a.html|Owner A|Title A|nature, sea",
                "b.png|b_small.png|b.html|Owner B|Title B|city",
            });
            if (withPhotoFiles)
            {
                File.WriteAllText(Path.Combine(_application.DataFolderPath, "a.png"), "photo A");
                File.WriteAllText(Path.Combine(_application.DataFolderPath, "b.png"), "photo B");
            }
        }

        [Fact]
        public void ShowWithImagesAllowedHandsEveryWindowTheSameCachedPhoto()
        {
            WritePhotoList();

            _controller.ShowBlackScreen(false);

            // Either entry may be the one chosen, so the checks below work out which one from the
            // owner name. For example, "Owner B" gives the letter "B", so the file must read
            // "photo B", the title must be "Title B" and the thumbnail must be b_small.png in the
            // data folder.
            var flickrImage = _mainWindow.LastShownFlickrImage;
            Assert.NotNull(flickrImage);
            Assert.All(Windows, window => Assert.Equal(new[] { "ShowPhoto" }, window.Calls));
            // Assert.Same requires the very same object on each window, so the photo is picked
            // once per show and shared, not picked per window.
            Assert.Same(flickrImage, _otherWindow.LastShownFlickrImage);
            Assert.Equal(_mainWindow.ShownImageFilePath, _otherWindow.ShownImageFilePath);
            Assert.StartsWith(_application.DataFolderPath, _mainWindow.ShownImageFilePath);
            var letter = flickrImage.OwnerName.Last().ToString();
            Assert.Equal("photo " + letter, File.ReadAllText(_mainWindow.ShownImageFilePath));
            Assert.Equal("Title " + letter, flickrImage.Title);
            Assert.Equal(new Uri(Path.Combine(_application.DataFolderPath, letter.ToLower() + "_small.png")), flickrImage.ThumbnailUri);
            Assert.False(_controller.ImagesNotAllowed);
        }

        /// <summary>
        /// Tag matching ignores case and surrounding spaces: " SEA " picks Owner A's "nature, sea"
        /// photo on every show. "forest" matches neither entry, so every show falls back to a plain
        /// black screen.
        /// </summary>
        [Theory]
        [InlineData(" SEA ", "Owner A")]
        [InlineData("forest", null)]
        public void ShowPicksOnlyPhotosSharingATagOfTheUser(string tag, string expectedOwner)
        {
            WritePhotoList();
            _controller.Tags = new[] { tag };

            for (var show = 0; show < 5; show++)
            {
                _controller.ShowBlackScreen(false);
                // The ?. operator gives null when no photo was ever shown, which is what the
                // "forest" case expects.
                Assert.Equal(expectedOwner, _mainWindow.LastShownFlickrImage?.OwnerName);
                Assert.Equal(expectedOwner == null ? "Show" : "ShowPhoto", _mainWindow.Calls.Last());
            }
        }

        /// <summary>
        /// Three cases: no photo list; a list whose files are missing, so the fetch fails; and
        /// files present but images not allowed. Each must end in a single plain Show on both
        /// windows, and ImagesNotAllowed must echo the argument.
        /// </summary>
        [Theory]
        [InlineData(false, false)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public void ShowWithoutAPhotoToShowShowsBlack(bool listExists, bool imagesNotAllowed)
        {
            if (listExists)
            {
                // Without imagesNotAllowed, the photos are missing and their fetch fails.
                WritePhotoList(withPhotoFiles: imagesNotAllowed);
            }

            _controller.ShowBlackScreen(imagesNotAllowed);

            Assert.All(Windows, window => Assert.Equal(new[] { "Show" }, window.Calls));
            Assert.Equal(imagesNotAllowed, _controller.ImagesNotAllowed);
        }

        /// <summary>
        /// With a 60-second minimum, a hide right after the show is refused: the windows stay shown
        /// and get a popup with over 55 seconds left. With 0 the windows hide and no popup is asked
        /// for. TimeLeftShown then stays null, and a lifted comparison of null with any TimeSpan
        /// (here minus 5 seconds) is false.
        /// </summary>
        [Theory]
        [InlineData(60, false)]
        [InlineData(0, true)]
        public void HideWaitsTheMinimumTimeShowingTheTimeLeft(int secondsToWait, bool hides)
        {
            _controller.SecondsToWaitBeforeHideBlackScreen = secondsToWait;
            _controller.ShowBlackScreen(true);

            _controller.HideBlackScreen();

            Assert.All(Windows, window =>
            {
                Assert.Equal(!hides, window.IsShown);
                Assert.Equal(!hides, window.TimeLeftShown > TimeSpan.FromSeconds(secondsToWait - 5));
            });
        }

        /// <summary>
        /// A second fade while one is running is ignored, so each window records one "Fade". After
        /// OnBlackScreenImagesFadedOut reports the end, the next fade goes through and the count
        /// becomes 2.
        /// </summary>
        [Fact]
        public void FadeFadesEveryWindowOnceUntilTheFadeEnds()
        {
            _controller.ShowBlackScreen(false);

            _controller.FadeBlackScreenImagesOut();
            _controller.FadeBlackScreenImagesOut();
            Assert.All(Windows, window => Assert.Single(window.Calls, "Fade"));

            _controller.OnBlackScreenImagesFadedOut();
            _controller.FadeBlackScreenImagesOut();
            Assert.All(Windows, window => Assert.Equal(2, window.Calls.Count(call => call == "Fade")));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void StartThenStopCountdownShowsThenHidesTheCountdownWindow(bool showCountdown)
        {
            // ShowCountdown decides only whether the countdown window appears. The controller
            // becomes its data context either way, and stopping hides it in both cases.
            _application.Settings.ShowCountdown = showCountdown;
            _controller.ShowBlackScreenAfter = 45;

            _controller.StartCountdown();

            Assert.Equal(showCountdown, _countdownWindow.Visible);
            Assert.Same(_controller, _countdownWindow.DataContext);
            // Only the prefix is checked, so the text passes whether or not the time left has
            // already dropped by a tick.
            Assert.StartsWith("00:4", _controller.CountdownTimeLeft);
            _controller.StopCountdown();
            Assert.False(_countdownWindow.Visible);
        }

        [Fact]
        public void CountdownShowsTheBlackScreenAndHoldsItUntilStopped()
        {
            // With no delay, the countdown shows the black screen by itself. The loop polls every
            // 100 ms for up to 5 seconds in case the show arrives after StartCountdown returns.
            // Photos are turned off in the settings, so the show must come without images.
            _application.Settings.ShowBlackScreenWithPhotos = false;
            _controller.ShowBlackScreenAfter = 0;
            _controller.ShowBlackScreenFor = 1;

            _controller.StartCountdown();
            for (var wait = 0; wait < 50 && !_mainWindow.IsShown; wait++)
            {
                Thread.Sleep(100);
            }
            Assert.True(_mainWindow.IsShown);
            Assert.True(_controller.ImagesNotAllowed);
            Assert.False(_countdownWindow.Visible);

            // The minimum wait is 0 from the constructor. This refused hide and its popup with
            // over 50 seconds left therefore come from the hold set by ShowBlackScreenFor = 1, not
            // from that wait.
            _controller.HideBlackScreen();
            Assert.True(_mainWindow.IsShown);
            Assert.True(_mainWindow.TimeLeftShown > TimeSpan.FromSeconds(50));

            // A hide takes effect only once the countdown is stopped.
            _controller.StopCountdown();
            _controller.HideBlackScreen();
            Assert.False(_mainWindow.IsShown);
        }
    
        [Fact]
        public void DefaultShortcutsAreCtrlAltF10WithPhotosAndAnotherWithout()
        {
            var ctrlAlt = HotkeyModifiers.Control | HotkeyModifiers.Alt;
            // Ctrl+Alt+F10 is the fixed with-photos default; the without-photos default only has
            // to differ from it.
            Assert.Equal(new Hotkey(Keys.F10, ctrlAlt), _controller.WithPhotosDefaultShortcut);
            Assert.NotEqual(_controller.WithPhotosDefaultShortcut, _controller.WithoutPhotosDefaultShortcut);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AssignedShortcutIsSavedAndRestoredToItsDefault(bool withPhotos)
        {
            var hotkey = new Hotkey(Keys.B, HotkeyModifiers.Control | HotkeyModifiers.Shift);
            Func<IApplicationController, Hotkey> shortcutOf = controller => withPhotos ? controller.WithPhotosShortcut : controller.WithoutPhotosShortcut;
            // The cast gives the conditional operator a delegate type, which two method groups
            // lack. The delegates let one body test either mode.
            Action<Hotkey> assign = withPhotos ? (Action<Hotkey>)_controller.AssignWithPhotosShortcut : _controller.AssignWithoutPhotosShortcut;
            var defaultShortcut = withPhotos ? _controller.WithPhotosDefaultShortcut : _controller.WithoutPhotosDefaultShortcut;

            assign(hotkey);
            Assert.Equal(hotkey, shortcutOf(_controller));
            // A second controller built on the same application reads the shortcut back, which
            // proves the assignment was saved and not just kept in memory. The using block
            // disposes it before the test goes on.
            using (var restarted = new ApplicationController(_application, new TestCountdownWindow()))
            {
                Assert.Equal(hotkey, shortcutOf(restarted));
            }

            // Assigning the default back restores it and leaves the saved shortcut at its default.
            assign(defaultShortcut);
            Assert.Equal(defaultShortcut, shortcutOf(_controller));
        }

        /// <summary>
        /// Hands the controller's shortcut window the message Windows sends for a pressed shortcut:
        /// id 1 is the with-photos shortcut, id 2 the without-photos one.
        /// </summary>
        private void PressShortcut(int id)
        {
            // The hook is a private field, so it is read by reflection. WndProc is protected, so
            // the message is delivered by invoking it directly instead of through Windows. WParam
            // carries the id, which KeyboardHook uses to look up the action.
            var keyboardHook = (KeyboardHook)typeof(ApplicationController).GetField("_keyboardHook", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_controller);
            var message = Message.Create(keyboardHook.Handle, User32.WM_HOTKEY, (IntPtr)id, IntPtr.Zero);
            typeof(KeyboardHook).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(keyboardHook, new object[] { message });
        }

        [Fact]
        public void ShortcutShowsTheBlackScreenInItsModeAndHidesItWhenShown()
        {
            // Id 2 shows the screen without photos. Pressing id 1 while the screen is shown hides
            // it instead of switching mode. While KeyboardHooksPaused is set, a press does
            // nothing; once it is cleared, id 1 shows the screen with photos.
            PressShortcut(2);
            Assert.True(_mainWindow.IsShown);
            Assert.True(_controller.ImagesNotAllowed);

            PressShortcut(1);
            Assert.False(_mainWindow.IsShown);

            _controller.KeyboardHooksPaused = true;
            PressShortcut(1);
            Assert.False(_mainWindow.IsShown);

            _controller.KeyboardHooksPaused = false;
            PressShortcut(1);
            Assert.True(_mainWindow.IsShown);
            Assert.False(_controller.ImagesNotAllowed);
        }

        [Fact]
        public void TrayMenuShowsHidesOpensSettingsAndExitsAndDisposeRemovesIt()
        {
            // This controller is separate from the fixture's, so it can be disposed mid-test to
            // check that its tray icon goes away. It reuses the fixture's application and windows.
            var controller = new ApplicationController(_application, _countdownWindow);
            controller.Register(Screen.PrimaryScreen, _mainWindow);
            controller.Register(Screen.PrimaryScreen, _otherWindow);
            var notifyIcon = (NotifyIcon)typeof(ApplicationController).GetField("_notifyIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);
            // The clicks rely on this menu order: 0 shows without photos, 1 shows with photos, 2
            // hides, 3 opens settings and 4 exits.
            var items = notifyIcon.ContextMenuStrip.Items;
            Assert.True(notifyIcon.Visible);
            Assert.Equal(_application.Localization.TrayIconToolTipText, notifyIcon.Text);
            Assert.Equal(_application.Localization.TrayIconShowBlackScreenMenuItemText, items[0].Text);

            items[0].PerformClick();
            Assert.True(_mainWindow.IsShown && _otherWindow.IsShown);
            Assert.True(controller.ImagesNotAllowed);
            items[2].PerformClick();
            Assert.False(_mainWindow.IsShown || _otherWindow.IsShown);
            items[1].PerformClick();
            Assert.False(controller.ImagesNotAllowed);
            items[3].PerformClick();
            Assert.Contains("OpenAppSettings", _mainWindow.Calls);
            Assert.DoesNotContain("OpenAppSettings", _otherWindow.Calls);
            items[4].PerformClick();
            // Exit calls Shutdown once on the application double, which only counts the call.
            Assert.Equal(1, _application.ShutdownCalls);

            controller.Dispose();
            Assert.False(notifyIcon.Visible);
        }
    }
}
