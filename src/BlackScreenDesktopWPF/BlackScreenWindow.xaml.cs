/*
 * Shows a full-screen window on one monitor with either a plain black screen or a decoded photo
 * that fades to black after a delay. The controller drives it through the public Show overloads,
 * Hide and FadeBlackScreenImageOut, and clicks, the delay timer and closing are passed back to the
 * controller instead of being handled here. Three dispatcher timers share the window's state: one
 * starts the fade, one hides the pointer after four idle seconds, and one closes the time-left
 * popup. First-launch hints follow the pointer only while their Tag is true; every Hide*Hint call
 * resets it to false. Only the main window hooks its message loop, so that a WM_SHOWBLACKSCREEN
 * message asks the controller to show the black screen.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using BlackScreenDesktopWPF.Properties;
using Common;

namespace BlackScreenDesktopWPF
{
    public partial class BlackScreenWindow : Window, IBlackScreenWindow
    {
        /// <summary>
        /// User actions (clicks, closing, the end of the photo delay) are forwarded here as fade,
        /// show and hide requests rather than applied to this window directly.
        /// </summary>
        private readonly IApplicationController _appController;
        /// <summary>
        /// Monitor whose bounds OnLoaded gives to the window before maximizing it.
        /// </summary>
        private readonly System.Windows.Forms.Screen _screen;
        private readonly System.Windows.Threading.DispatcherTimer _delayTimer;
        private readonly System.Windows.Threading.DispatcherTimer _hideMouseTimer;
        private readonly System.Windows.Threading.DispatcherTimer _timeLeftTimer;
        /// <summary>
        /// Set as the application-wide Mouse.OverrideCursor to hide the pointer; CanHintBeShown
        /// compares against it to tell whether the pointer is hidden.
        /// </summary>
        private readonly Cursor _transparentCursor;
        private readonly Cursor _showImageCursor;
        /// <summary>
        /// Decides whether OnLoaded hooks the window procedure for WM_SHOWBLACKSCREEN.
        /// </summary>
        private readonly bool _isMainWindow;
        private const int DelayBeforeImageFadeOutInSeconds = 7; // seven seconds delay.
        private const int MillisecondsToWaitHideMouse = 4000; // 4 seconds.
        private const int MillisecondsToShowTimeLeftPopup = 1000; // 1 second.
        /// <summary>
        /// Last pointer position seen by OnMouseMove, used to drop events with no real movement;
        /// Hide resets it to (0,0).
        /// </summary>
        private Point _mousePosition;
        /// <summary>
        /// Keeps OnLoaded from running its setup, and adding the message hook, a second time if
        /// Loaded is raised again.
        /// </summary>
        private bool _isLoaded;
        private const int DecodePixelWidth = 1024;
        /// <summary>
        /// Captured in SourceInitialized and zero until then; WindowHandle falls back to a fresh
        /// lookup in that case.
        /// </summary>
        private IntPtr _windowHandle;

        /// <summary>
        /// All three timers start disabled and run on this window's dispatcher, so their handlers
        /// run on the UI thread and can touch the popups directly; Show, Hide and ShowTimeLeftPopup
        /// start and stop them.
        /// </summary>
        public BlackScreenWindow(IApplicationController appController, System.Windows.Forms.Screen screen, bool isMainWindow)
        {
            _appController = appController;
            _screen = screen;
            _isMainWindow = isMainWindow;

            // Delay timer.
            _delayTimer = new System.Windows.Threading.DispatcherTimer(TimeSpan.FromSeconds(DelayBeforeImageFadeOutInSeconds), System.Windows.Threading.DispatcherPriority.Normal, OnDelayOver, Dispatcher)
            {
                IsEnabled = false
            };

            // To hide the mouse after a certain time has elapsed without any mouse movements.
            _hideMouseTimer = new System.Windows.Threading.DispatcherTimer(TimeSpan.FromMilliseconds(MillisecondsToWaitHideMouse), System.Windows.Threading.DispatcherPriority.Normal, OnHideMouse, Dispatcher)
            {
                IsEnabled = false
            };

            //  Time left timer.
            _timeLeftTimer = new System.Windows.Threading.DispatcherTimer(TimeSpan.FromMilliseconds(MillisecondsToShowTimeLeftPopup), System.Windows.Threading.DispatcherPriority.Normal, OnTimeLeftTimer, Dispatcher)
            {
                IsEnabled = false
            };

            using (var stream = _appController.BlackScreenApplication.GetTransparentCursorStream())
            {
                _transparentCursor = new Cursor(stream);
            }

            using (var stream = _appController.BlackScreenApplication.GetShowImageCursorStream())
            {
                _showImageCursor = new Cursor(stream);
            }

            this.InitializeComponent();
        }

        public bool IsMainWindow => _isMainWindow;

        /// <summary>
        /// One-shot use: the timer stops itself, so the popup closes one second after
        /// ShowTimeLeftPopup opened it.
        /// </summary>
        private void OnTimeLeftTimer(object sender, EventArgs eventArgs)
        {
            _timeLeftTimer.Stop();
            TimeLeftPopup.IsOpen = false;
        }

        public void ShowTimeLeftPopup(TimeSpan timeLeft)
        {
            // The seconds-only text is set first and replaced below when at least a whole minute
            // remains.
            TimeLeftTextBox.Text = string.Format(Properties.Resources.YouHaveToWaitSec, timeLeft.Seconds);
            // For 90 seconds left this shows 1 minute 30 seconds; under a minute only seconds are
            // shown. Hours count as minutes: 1:02:05 shows 62 minutes 5 seconds.
            if (timeLeft.TotalMinutes >= 1)
            {
                TimeLeftTextBox.Text = string.Format(Properties.Resources.YouHaveToWaitMinSec, (int)timeLeft.TotalMinutes, timeLeft.Seconds);
            }

            // OnTimeLeftTimer closes the popup again after one second.
            _timeLeftTimer.Start();
            TimeLeftPopup.IsOpen = true;
        }

        public IApplicationController AppController => _appController;

        /// <summary>
        /// Runs after four seconds without pointer movement. The timer is not stopped here, so
        /// while the pointer stays still it keeps firing every four seconds and reapplies the same
        /// cursor; nothing changes while the window is hidden.
        /// </summary>
        private void OnHideMouse(object sender, EventArgs eventArgs)
        {
            if (IsShown == false)
            {
                return;
            }
            // OverrideCursor applies to the whole application, not only to this window, which is
            // why OnMouseMove clears it as soon as the pointer moves.
            Mouse.OverrideCursor = _transparentCursor;
            CloseHints();
        }

        private void CloseHints()
        {
            BlackScreenHint.IsOpen = false;
            PhotoHint.IsOpen = false;
        }

        /// <summary>
        /// Each enabled hint (Tag true) is moved to 10 pixels right of and below the pointer, so a
        /// pointer at (200, 150) places it at offsets (210, 160). The hint stays closed while the
        /// pointer is hidden or outside the window.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs eventArgs)
        {
            var mousePosition = eventArgs.GetPosition(this);

            // Black hint.
            if (BlackScreenHint.Tag != null)
            {
                BlackScreenHint.IsOpen = ((bool)BlackScreenHint.Tag) && CanHintBeShown;
                BlackScreenHint.Placement = PlacementMode.Relative;
                BlackScreenHint.HorizontalOffset = mousePosition.X + 10;
                BlackScreenHint.VerticalOffset = mousePosition.Y + 10;
            }

            // Photo hint.
            if (PhotoHint.Tag != null)
            {
                PhotoHint.IsOpen = ((bool)PhotoHint.Tag) && CanHintBeShown;
                PhotoHint.Placement = PlacementMode.Relative;
                PhotoHint.HorizontalOffset = mousePosition.X + 10;
                PhotoHint.VerticalOffset = mousePosition.Y + 10;
            }

            // Repeated events at the same point return here, so they neither bring the cursor back
            // nor restart the hide timer.
            if (_mousePosition == mousePosition)
            {
                return;
            }

            _mousePosition = mousePosition;

            // Hide mouse only if the mouse has moved.
            // When the BlackScreenWindow gets a mouse move event, it means that the mouse has moved inside the window.
            _hideMouseTimer.Stop();
            Mouse.OverrideCursor = null;
            _hideMouseTimer.Start();
        }

        /// <summary>
        /// The pointer counts as hidden only when the override cursor is the transparent one; the
        /// comparison uses the two cursors' hash codes.
        /// </summary>
        private bool CanHintBeShown =>
            // Is mouse over the window.
            IsMouseOver &&
            // Is mouse not hiding.
            (Mouse.OverrideCursor == null || Mouse.OverrideCursor.GetHashCode() != _transparentCursor.GetHashCode());

        private void OnLoaded(object sender, RoutedEventArgs eventArgs)
        {
            if (_isLoaded)
            {
                return;
            }

            _isLoaded = true;

            // By the time Loaded is raised the window has an HWND, so WindowHandle can be used to
            // install the hook.
            if (IsMainWindow)
            {
                SubscribeToWmShowBlackScreenMessage();
            }

            // Placing the window on its own screen first makes the maximize that follows fill this
            // monitor.
            Top = _screen.Bounds.Top;
            Left = _screen.Bounds.Left;
            Width = _screen.Bounds.Width;
            Height = _screen.Bounds.Height;

            WindowState = WindowState.Maximized;
        }

        public bool IsShown => Visibility == Visibility.Visible;

        public FlickrImage LastShownFlickrImage { get; private set; }
        private bool WasPhotoShownAtLeastOneTime { get; set; }

        /// <summary>
        /// Shows a photo decoded from the file. If the file cannot be opened or decoded, or any
        /// later step throws, the plain black screen is shown instead. Either way the finally block
        /// records flickrImageToShow as the last image shown.
        /// </summary>
        public void Show(string imageFilePath, FlickrImage flickrImageToShow)
        {
            try
            {
                SetWindowCursor();

                _delayTimer.Stop();
                HideAllHintsAndPopups();

                // Passing null removes any fade still running from a previous photo, so the
                // opacity of 1 set below is not overridden by that animation.
                BlackScreenImage.BeginAnimation(OpacityProperty, null);

                try
                {
                    using (var fileStream = File.OpenRead(imageFilePath))
                    {
                        var bi = new BitmapImage();
                        bi.BeginInit();
                        // Decoding at a width of 1024 pixels bounds the memory held per photo;
                        // with the height left unset, the photo keeps its aspect ratio.
                        bi.DecodePixelWidth = DecodePixelWidth;
                        // OnLoad decodes the pixels during EndInit, so the image stays usable
                        // after the using block closes the file; Freeze then makes the bitmap
                        // read-only.
                        bi.CacheOption = BitmapCacheOption.OnLoad;
                        bi.StreamSource = fileStream;
                        bi.EndInit();
                        bi.Freeze();
                        BlackScreenImage.Source = bi;
                    }
                }
                catch (Exception)
                {
                    // A photo that cannot be read or decoded leaves the plain black screen.
                    Show();
                    return;
                }

                BlackScreenImage.Visibility = Visibility.Visible;
                BlackScreenImage.Opacity = 1;

                ShowWindow();
                // Seven seconds from now OnDelayOver asks the controller to fade the photo out.
                _delayTimer.Start();
                _hideMouseTimer.Start();
                ShowPhotoHint();
            }
            catch (Exception)
            {
                Show();
            }
            finally
            {
                // The finally block also runs after the early return in the inner catch, so a
                // failed photo is still recorded here.
                LastShownFlickrImage = flickrImageToShow;
                GC.Collect();
            }
        }

        /// <summary>
        /// Opens the photo hint only for the first photo this window shows, and only on the app's
        /// first launch; the flag is set in both cases so the hint never comes back.
        /// </summary>
        private void ShowPhotoHint()
        {
            if (!WasPhotoShownAtLeastOneTime)
            {
                if (_appController.BlackScreenApplication.Settings.IsAppBeingLaunchedFirstTime())
                {
                    PhotoHint.Tag = true;
                    PhotoHint.IsOpen = CanHintBeShown;
                }
            }

            WasPhotoShownAtLeastOneTime = true;
        }

        /// <summary>
        /// Calls Window.Show directly, because inside this class Show() resolves to the
        /// black-screen overload that hides it.
        /// </summary>
        private void ShowWindow()
        {
            base.Show();
        }

        private bool IsBlackScreenShownAtLeastOneTime { get; set; }

        /// <summary>
        /// Shows the plain black screen. It stops all three timers and closes popups, then restarts
        /// only the hide-mouse timer. Being declared with new, it runs only through a
        /// BlackScreenWindow reference; a call through a Window reference reaches Window.Show.
        /// </summary>
        public new void Show()
        {
            SetWindowCursor();

            _hideMouseTimer.Stop();
            _delayTimer.Stop();
            _timeLeftTimer.Stop();
            HideAllHintsAndPopups();

            BlackScreenImage.Visibility = Visibility.Hidden;
            ShowWindow();

            _hideMouseTimer.Start();

            ShowBlackScreenHint();
        }

        private void SetWindowCursor()
        {
            // While images are not allowed, the window uses no cursor of its own (null).
            Cursor = AppController.ImagesNotAllowed ? null : _showImageCursor;
        }

        /// <summary>
        /// Same first-launch, once-per-window rule as ShowPhotoHint, for the black-screen hint.
        /// </summary>
        private void ShowBlackScreenHint()
        {
            if (!IsBlackScreenShownAtLeastOneTime)
            {
                if (_appController.BlackScreenApplication.Settings.IsAppBeingLaunchedFirstTime())
                {
                    BlackScreenHint.Tag = true;
                    BlackScreenHint.IsOpen = CanHintBeShown;
                }
            }
            IsBlackScreenShownAtLeastOneTime = true;
        }

        /// <summary>
        /// Also hides Window.Hide for calls through a BlackScreenWindow reference. Clearing the
        /// Source releases the decoded photo, and resetting the stored position lets the next
        /// movement restart the hide timer.
        /// </summary>
        public new void Hide()
        {
            _delayTimer.Stop();
            _timeLeftTimer.Stop();
            HideAllHintsAndPopups();
            BlackScreenImage.Source = null;
            base.Hide();
            _hideMouseTimer.Stop();
            _mousePosition = new Point();
        }

        private void HideAllHintsAndPopups()
        {
            HideBlackScreenHint();
            HidePhotoHint();
            SmilePopup.IsOpen = false;
            AboutBoxPopup.IsOpen = false;
            CountdownPopup.IsOpen = false;
            TimeLeftPopup.IsOpen = false;
        }

        private void HidePhotoHint()
        {
            PhotoHint.Tag = false;
            PhotoHint.IsOpen = false;
        }

        private void HideBlackScreenHint()
        {
            BlackScreenHint.Tag = false;
            BlackScreenHint.IsOpen = false;
        }

        /// <summary>
        /// Stops the timer so it fires once per photo, then asks the controller to do the fade
        /// instead of fading only this window.
        /// </summary>
        private void OnDelayOver(object sender, EventArgs eventArgs)
        {
            _delayTimer.Stop();
            _appController.FadeBlackScreenImagesOut();
        }

        /// <summary>
        /// Fades the photo to black, doing nothing if no photo is visible. With no Duration set,
        /// the DoubleAnimation runs for its default of one second.
        /// </summary>
        public void FadeBlackScreenImageOut()
        {
            if (BlackScreenImage.Visibility == Visibility.Hidden)
            {
                return;
            }

            _delayTimer.Stop();

            var opacityAnimation = new DoubleAnimation
            {
                To = 0,
                FillBehavior = FillBehavior.Stop
            };
            // FillBehavior.Stop returns Opacity to its base value when the animation ends, so the
            // handler sets it to 0 before hiding the image, then switches hints and notifies the
            // controller.
            opacityAnimation.Completed += (s, a) =>
            {
                BlackScreenImage.Opacity = 0;
                BlackScreenImage.Visibility = Visibility.Hidden;

                HidePhotoHint();
                ShowBlackScreenHint();

                _appController.OnBlackScreenImagesFadedOut();
            };
            BlackScreenImage.BeginAnimation(OpacityProperty, opacityAnimation);
        }

        /// <summary>
        /// Closing is always cancelled and turned into a hide request, so the window object stays
        /// alive and can be shown again.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs eventArgs)
        {
            eventArgs.Cancel = true;
            _appController.HideBlackScreen();
        }

        private void BlackScreenImage_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs eventArgs)
        {
            // Marking the click handled keeps it from reaching enclosing elements' handlers, such
            // as the window's own left-click handler.
            eventArgs.Handled = true;
            _appController.FadeBlackScreenImagesOut();
        }

        private void SmileLabel_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs eventArgs)
        {
            eventArgs.Handled = true;
            OpenAboutBoxPopup();
        }

        private void OpenAboutBoxPopup()
        {
            // Closing first means that a click while the popup is already open still opens it
            // again.
            AboutBoxPopup.IsOpen = false;
            AboutBoxPopup.IsOpen = true;
        }

        private void BlackScreenWindow_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs eventArgs)
        {
            eventArgs.Handled = true;
            // Clicking the black area asks the controller for the black screen and passes along
            // the current ImagesNotAllowed value.
            _appController.ShowBlackScreen(_appController.ImagesNotAllowed);
        }

        private void BlackScreenImage_OnMouseRightButtonDown(object sender, MouseButtonEventArgs eventArgs)
        {
            eventArgs.Handled = true;
            OpenSmilePopup();
        }

        private void OpenSmilePopup()
        {
            SmilePopup.IsOpen = false;
            SmilePopup.IsOpen = true;
        }

        private void BlackScreenWindow_OnMouseRightButtonDown(object sender, MouseButtonEventArgs eventArgs)
        {
            eventArgs.Handled = true;
            OpenSmilePopup();
        }

        private void BlackScreenWindow_OnMouseLeave(object sender, MouseEventArgs eventArgs)
        {
            CloseHints();
        }

        private void BlackScreenWindow_OnSourceInitialized(object sender, EventArgs eventArgs)
        {
            _windowHandle = new WindowInteropHelper(this).Handle;
        }

        /// <summary>
        /// Handle is zero until the HWND exists, so before SourceInitialized this may return zero.
        /// </summary>
        private IntPtr WindowHandle
        {
            get
            {
                if (_windowHandle != IntPtr.Zero)
                {
                    return _windowHandle;
                }

                return new WindowInteropHelper(this).Handle;
            }
        }

        private void SubscribeToWmShowBlackScreenMessage()
        {
            var source = HwndSource.FromHwnd(WindowHandle);
            // Without an HwndSource no hook is installed, and WM_SHOWBLACKSCREEN is silently
            // ignored by this window.
            if (source is null)
            {
                return;
            }

            source.AddHook(WndProc);
        }

        /// <summary>
        /// handled is left false, so every message, WM_SHOWBLACKSCREEN included, still goes on to
        /// normal window processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == User32.WM_SHOWBLACKSCREEN)
            {
                _appController.ShowBlackScreen(false);
            }
            return WindowHandle;
        }

        public void OpenAppSettings()
        {
            var settingsWindow = new SettingsWindow(this);
            // ShowDialog opens the settings window modally with this window as its constructor
            // argument and returns only after it closes.
            settingsWindow.ShowDialog();
        }
    }
}
