/*
 * Covers one monitor with a full-screen WPF window that stays black or shows a photo that fades
 * away. Three dispatcher timers drive it: one asks the controller to fade images out after 7
 * seconds, one swaps in a transparent cursor after 4 seconds without mouse movement, and one
 * closes the time-left popup after a second. Both Show overloads and Hide stop timers and close
 * popups before changing what is visible. The controller starts fades through
 * FadeBlackScreenImageOut, and each finished fade reports back through
 * OnBlackScreenImagesFadedOut. Hint popups use their Tag as a flag that mouse movement reads
 * before reopening them.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Common;

namespace App.BlackScreen
{

public sealed partial class BlackScreenWindow : Window, IBlackScreenWindow
{
    private readonly IApplicationController appController;
    private readonly System.Windows.Forms.Screen screen;
    private readonly DispatcherTimer fadeTimer;
    private readonly DispatcherTimer cursorHideTimer;
    private readonly DispatcherTimer timeLeftTimer;
    private readonly Cursor transparentCursor;
    private readonly Cursor showImageCursor;
    private readonly bool isMainWindow;
    /// <summary>
    /// Lets OnWindowMouseMove ignore move events where the pointer stayed put; Hide resets it to
    /// (0,0).
    /// </summary>
    private Point lastMousePosition;
    private bool hasBeenLoaded;
    /// <summary>
    /// Stays IntPtr.Zero until SourceInitialized, so GetWindowHandle asks WindowInteropHelper again
    /// until then.
    /// </summary>
    private IntPtr windowHandle;
    private FlickrImage lastShownFlickrImage;
    /// <summary>
    /// This flag and the next are only ever set to true, so each first-run hint's Tag is raised at
    /// most once per window.
    /// </summary>
    private bool imageHintShown;
    private bool cursorHintShown;

    public BlackScreenWindow(IApplicationController applicationController, System.Windows.Forms.Screen targetScreen, bool mainWindow)
    {
        appController = applicationController;
        screen = targetScreen;
        isMainWindow = mainWindow;

        // This DispatcherTimer constructor starts the timer at once, so each timer is disabled
        // right after creation and runs only when Show starts it.
        fadeTimer = new DispatcherTimer(TimeSpan.FromSeconds(7), DispatcherPriority.Normal, OnFadeTimerTick, Dispatcher);
        fadeTimer.IsEnabled = false;

        cursorHideTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(4000), DispatcherPriority.Normal, OnCursorHideTimerTick, Dispatcher);
        cursorHideTimer.IsEnabled = false;

        timeLeftTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(1000), DispatcherPriority.Normal, OnTimeLeftTimerTick, Dispatcher);
        timeLeftTimer.IsEnabled = false;

        using(var transparentCursorStream = appController.BlackScreenApplication.GetTransparentCursorStream())
        {
            transparentCursor = new Cursor(transparentCursorStream);
        }

        using(var showImageCursorStream = appController.BlackScreenApplication.GetShowImageCursorStream())
        {
            showImageCursor = new Cursor(showImageCursorStream);
        }
        InitializeComponent();
    }

    public bool IsMainWindow
    {
        get
        {
            return isMainWindow;
        }
    }

    /// <summary>
    /// Acts as a one-shot: it stops itself, so the popup closes one second after ShowTimeLeftPopup
    /// opened it.
    /// </summary>
    private void OnTimeLeftTimerTick (object sender, EventArgs e)
    {
        timeLeftTimer.Stop();
        timeLeftPopup.IsOpen = false;
    }

    public void ShowTimeLeftPopup (TimeSpan timeLeft)
    {
        // Hours count as minutes: 1:02:05 left shows as 62 minutes 5 seconds.
        timeLeftText.Text = string.Format(BlackScreenStrings.SecondsLeftFormat(), timeLeft.Seconds);
        // Under one minute only the seconds format applies, e.g. 0:00:45 shows 45; 0:01:45
        // replaces it with 1 and 45.
        if(timeLeft.TotalMinutes >= 1)
        {
            timeLeftText.Text = string.Format(BlackScreenStrings.MinutesSecondsFormat(), (int)timeLeft.TotalMinutes, timeLeft.Seconds);
        }
        timeLeftTimer.Start();
        timeLeftPopup.IsOpen = true;
    }

    public IApplicationController AppController
    {
        get
        {
            return appController;
        }
    }

    /// <summary>
    /// The timer is not stopped here, so while it runs it reapplies the transparent cursor every 4
    /// seconds; it does nothing while the window is hidden.
    /// </summary>
    private void OnCursorHideTimerTick (object sender, EventArgs e)
    {
        if(!IsShown)
        {
            return;
        }
        // Mouse.OverrideCursor is application-wide, so this hides the pointer over every window,
        // not just this one.
        Mouse.OverrideCursor = transparentCursor;
        CloseHintPopups();
    }

    private void CloseHintPopups()
    {
        cursorHintPopup.IsOpen = false;
        firstRunHintPopup.IsOpen = false;
    }

    private void OnWindowMouseMove (object sender, MouseEventArgs e)
    {
        var position = e.GetPosition(this);

        // A null Tag means the hint was never armed, so it is left alone; once armed, the hint
        // follows the pointer at an offset of 10 px.
        if(cursorHintPopup.Tag != null)
        {
            cursorHintPopup.IsOpen = (bool)cursorHintPopup.Tag && IsMouseOverWithVisibleCursor();
            cursorHintPopup.Placement = PlacementMode.Relative;
            cursorHintPopup.HorizontalOffset = position.X + 10;
            cursorHintPopup.VerticalOffset = position.Y + 10;
        }
        if(firstRunHintPopup.Tag != null)
        {
            firstRunHintPopup.IsOpen = (bool)firstRunHintPopup.Tag && IsMouseOverWithVisibleCursor();
            firstRunHintPopup.Placement = PlacementMode.Relative;
            firstRunHintPopup.HorizontalOffset = position.X + 10;
            firstRunHintPopup.VerticalOffset = position.Y + 10;
        }
        // Returning here keeps a stationary pointer from restarting the hide countdown.
        if(lastMousePosition == position)
        {
            return;
        }
        lastMousePosition = position;
        // Stop then Start resets the 4 second countdown; clearing the override makes the pointer
        // visible again meanwhile.
        cursorHideTimer.Stop();
        Mouse.OverrideCursor = null;
        cursorHideTimer.Start();
    }

    /// <summary>
    /// Counts the pointer as visible when it is over the window and no override is set, or when the
    /// override's hash code differs from the transparent cursor's.
    /// </summary>
    private bool IsMouseOverWithVisibleCursor()
    {
        if(IsMouseOver)
        {
            if(Mouse.OverrideCursor != null)
            {
                return Mouse.OverrideCursor.GetHashCode()!=transparentCursor.GetHashCode();
            }
            return true;
        }
        return false;
    }

    private void OnWindowLoaded (object sender, RoutedEventArgs e)
    {
        // Loaded can fire more than once, and the guard keeps the hook and sizing to the first
        // time.
        if(hasBeenLoaded)
        {
            return;
        }
        hasBeenLoaded = true;

        if(IsMainWindow)
        {
            // Only the main window hooks messages, so one window handles show requests from other
            // instances.
            AddMessageHook();
        }

        // The window takes the target screen's bounds before maximizing, so it maximizes on that
        // monitor.
        Top = screen.Bounds.Top;
        Left = screen.Bounds.Left;
        Width = screen.Bounds.Width;
        Height = screen.Bounds.Height;
        WindowState = WindowState.Maximized;
    }

    public bool IsShown
    {
        get
        {
            return Visibility == Visibility.Visible;
        }
    }

    public FlickrImage LastShownFlickrImage
    {
        get
        {
            return lastShownFlickrImage;
        }
    }

    private void SetLastShownFlickrImage (FlickrImage flickrImage)
    {
        lastShownFlickrImage = flickrImage;
    }

    private bool WasImageHintShown()
    {
        return imageHintShown;
    }

    private void SetImageHintShown (bool shown)
    {
        imageHintShown = shown;
    }

    public void Show (string imagePath, FlickrImage flickrImage)
    {
        try
        {
            UpdateCursor();
            // Stopping the fade and removing any running opacity animation lets the Opacity of 1
            // set below take effect.
            fadeTimer.Stop();
            ClosePopups();
            blackScreenImage.BeginAnimation(OpacityProperty, null);

            using(var stream = File.OpenRead(imagePath))
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                // Decoding at a width of 1024 limits memory for large photos; with the height
                // left unset, the photo keeps its aspect ratio.
                bitmap.DecodePixelWidth = 1024;
                // OnLoad reads the whole stream during EndInit, so the stream can be closed when
                // the using block ends; Freeze makes the bitmap read-only.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                bitmap.Freeze();
                blackScreenImage.Source = bitmap;
            }

            blackScreenImage.Visibility = Visibility.Visible;
            blackScreenImage.Opacity = 1;

            ShowWindow();

            fadeTimer.Start();
            cursorHideTimer.Start();

            ShowImageFirstRunHint();
        }
        catch(Exception)
        {
            // If the file can't be opened or decoded, the window falls back to the plain black
            // screen.
            this.Show();
        }
        finally
        {
            // Runs on success and on failure, so the image is recorded even when the fallback was
            // used; a full collection follows each image.
            SetLastShownFlickrImage(flickrImage);

            GC.Collect();
        }
    }

    private void ShowImageFirstRunHint()
    {
        // The hint shows only on a first launch and only for the first image this window shows; a
        // true Tag lets mouse movement reopen it.
        if(!WasImageHintShown() && appController.BlackScreenApplication.Settings.IsAppBeingLaunchedFirstTime())
        {
            firstRunHintPopup.Tag = true;
            firstRunHintPopup.IsOpen = IsMouseOverWithVisibleCursor();
        }

        SetImageHintShown (true);
    }

    private void ShowWindow()
    {
        base.Show();
    }

    private bool WasCursorHintShown()
    {
        return cursorHintShown;
    }

    private void SetCursorHintShown (bool shown)
    {
        cursorHintShown = shown;
    }

    /// <summary>
    /// Because this hides Window.Show with new, a call through a Window reference reaches the base
    /// method instead; ShowWindow calls base directly so this overload doesn't call itself.
    /// </summary>
    public new void Show()
    {
        UpdateCursor();
        cursorHideTimer.Stop();
        fadeTimer.Stop();
        timeLeftTimer.Stop();

        ClosePopups();
        blackScreenImage.Visibility = Visibility.Hidden;

        ShowWindow();
        cursorHideTimer.Start();

        ShowCursorHint();
    }

    private void UpdateCursor()
    {
        // Sets only this window's cursor; the application-wide override from the hide timer takes
        // precedence over it.
        Cursor = AppController.ImagesNotAllowed ? null : showImageCursor;
    }

    private void ShowCursorHint()
    {
        if(!WasCursorHintShown() && appController.BlackScreenApplication.Settings.IsAppBeingLaunchedFirstTime())
        {
            cursorHintPopup.Tag = true;
            cursorHintPopup.IsOpen = IsMouseOverWithVisibleCursor();
        }

        SetCursorHintShown (true);
    }

    public new void Hide()
    {
        fadeTimer.Stop();
        timeLeftTimer.Stop();

        ClosePopups();
        // Clearing Source lets go of the decoded bitmap while the window is hidden.
        blackScreenImage.Source = null;

        base.Hide();
        cursorHideTimer.Stop();
        // After the reset, the first move at any point other than (0,0) counts as movement and
        // restarts the hide timer.
        lastMousePosition = new Point();
    }

    private void ClosePopups()
    {
        // These set the hint Tags to false as well, so mouse movement can't reopen the hints until
        // they are armed again.
        HideCursorHint();
        HideFirstRunHint();
        helpPopup.IsOpen = false;
        optionsPopup.IsOpen = false;
        imageHintPopup.IsOpen = false;
        timeLeftPopup.IsOpen = false;
    }

    private void HideFirstRunHint()
    {
        firstRunHintPopup.Tag = false;
        firstRunHintPopup.IsOpen = false;
    }

    private void HideCursorHint()
    {
        cursorHintPopup.Tag = false;
        cursorHintPopup.IsOpen = false;
    }

    /// <summary>
    /// Asks the controller to fade out rather than fading just this window, so other windows can
    /// fade with it.
    /// </summary>
    private void OnFadeTimerTick (object sender, EventArgs e)
    {
        fadeTimer.Stop();
        appController.FadeBlackScreenImagesOut();
    }

    public void FadeBlackScreenImageOut()
    {
        // A hidden image has nothing to fade, so the call is a no-op.
        if(blackScreenImage.Visibility == Visibility.Hidden)
        {
            return;
        }

        fadeTimer.Stop();

        // With no Duration set, the animation runs for the DoubleAnimation default of one second.
        var animation = new DoubleAnimation();
        animation.To = 0;
        // FillBehavior.Stop makes the opacity revert when the animation ends, so
        // OnFadeOutCompleted sets it to 0 itself.
        animation.FillBehavior = FillBehavior.Stop;
        animation.Completed += OnFadeOutCompleted;
        blackScreenImage.BeginAnimation(OpacityProperty, animation);
    }

    private void OnWindowClosing (object sender, CancelEventArgs e)
    {
        // The close is cancelled so the window can be reused; the controller hides it instead.
        e.Cancel = true;
        appController.HideBlackScreen();
    }

    private void OnImageMouseLeftButtonDown (object sender, MouseButtonEventArgs e)
    {
        // Marking the event handled keeps a click on the image from bubbling up to the window
        // handler, which would show the black screen again.
        e.Handled = true;
        appController.FadeBlackScreenImagesOut();
    }

    private void OnOptionsLabelMouseLeftButtonDown (object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
        ShowOptionsPopup();
    }

    private void ShowOptionsPopup()
    {
        // Closing the popup first means a repeat click opens it afresh even when it is already
        // open.
        optionsPopup.IsOpen = false;
        optionsPopup.IsOpen = true;
    }

    private void OnWindowMouseLeftButtonDown (object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
        // A click on the black area shows the black screen again with the current ImagesNotAllowed
        // setting.
        appController.ShowBlackScreen(appController.ImagesNotAllowed);
    }

    private void OnImageMouseRightButtonDown (object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
        ShowHelpPopup();
    }

    private void ShowHelpPopup()
    {
        helpPopup.IsOpen = false;
        helpPopup.IsOpen = true;
    }

    private void OnWindowMouseRightButtonDown (object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
        ShowHelpPopup();
    }

    private void OnWindowMouseLeave (object sender, MouseEventArgs e)
    {
        CloseHintPopups();
    }

    private void OnSourceInitialized (object sender, EventArgs e)
    {
        // SourceInitialized is the earliest point at which the window has a handle.
        windowHandle = new WindowInteropHelper(this).Handle;
    }

    private IntPtr GetWindowHandle()
    {
        return windowHandle != IntPtr.Zero ? windowHandle : new WindowInteropHelper(this).Handle;
    }

    private void AddMessageHook()
    {
        var source = HwndSource.FromHwnd(GetWindowHandle());
        if(source == null)
        {
            return;
        }
        source.AddHook(WndProc);
    }

    private IntPtr WndProc (IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        // A show request from another instance always shows with images allowed.
        if(message == User32.WM_SHOWBLACKSCREEN)
        {
            appController.ShowBlackScreen (false);
            // handled stays false, so every message still goes on to default processing.
            return GetWindowHandle();
        }
        return GetWindowHandle();
    }

    public void OpenAppSettings()
    {
        new BlackScreenDesktopWPF.SettingsWindow(this).ShowDialog();
    }

    /// <summary>
    /// Makes the faded state stick and swaps the image hint for the cursor hint, which does nothing
    /// if the cursor hint was already shown.
    /// </summary>
    private void OnFadeOutCompleted (object sender, EventArgs e)
    {
        blackScreenImage.Opacity = 0;
        blackScreenImage.Visibility = Visibility.Hidden;
        HideFirstRunHint();
        ShowCursorHint();
        appController.OnBlackScreenImagesFadedOut();
    }

}

}
