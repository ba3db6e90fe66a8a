using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Common.Keyboard;
using Timer = System.Timers.Timer;

namespace Common
{
    /// <summary>
    /// The program's core: shows and hides the black windows, picks and fetches the photo, runs the
    /// countdown, and owns the tray icon and the global shortcuts.
    /// </summary>
    public class ApplicationController : IApplicationController, INotifyPropertyChanged, IDisposable
    {
        private const string FlickrImagesListFileName = "FlickrImages.txt";
        private const string FlickrImageCacheFileName = "FlickrImageCache";
        private const int WithPhotosHotkeyId = 1;
        private const int WithoutPhotosHotkeyId = 2;
        private const int BalloonTimeoutMilliseconds = 5000;

        private readonly IBlackScreenApplication _application;
        private readonly ICountdownWindow _countdownWindow;
        private readonly List<IBlackScreenWindow> _windows = new List<IBlackScreenWindow>();
        private readonly Random _random = new Random();
        private readonly Timer _countdownTimer = new Timer(1000);
        private readonly NotifyIcon _notifyIcon;
        private readonly KeyboardHook _keyboardHook = new KeyboardHook();
        private DateTime _shownAt;
        private DateTime? _showAt;
        private DateTime? _holdUntil;
        private bool _isFadingOut;
        private string _countdownTimeLeft;

        public ApplicationController(IBlackScreenApplication application, ICountdownWindow countdownWindow)
        {
            _application = application;
            _countdownWindow = countdownWindow;
            _countdownWindow.DataContext = this;
            // Elapsed runs on a pool thread; the countdown's work is handed to the UI thread.
            _countdownTimer.Elapsed += (sender, eventArgs) => _application.GetDispatcher().BeginInvoke(OnCountdownTick);
            _notifyIcon = CreateNotifyIcon();
            RegisterShortcuts();
            if (Settings.IsAppBeingLaunchedFirstTime())
            {
                _notifyIcon.ShowBalloonTip(BalloonTimeoutMilliseconds, _application.Localization.BaloonTitle, _application.Localization.BaloonText, ToolTipIcon.Info);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IBlackScreenApplication BlackScreenApplication => _application;

        private IApplicationSettings Settings => _application.Settings;

        public bool ImagesNotAllowed { get; private set; }

        public bool KeyboardHooksPaused { get; set; }

        public IEnumerable<string> Tags
        {
            get { return Settings.Tags; }
            set { Settings.Tags = value; }
        }

        public int SecondsToWaitBeforeHideBlackScreen
        {
            get { return Settings.SecondsToWaitBeforeHideBlackScreen; }
            set { Settings.SecondsToWaitBeforeHideBlackScreen = value; }
        }

        public int ShowBlackScreenAfter
        {
            get { return Settings.ShowBlackScreenAfter; }
            set { Settings.ShowBlackScreenAfter = value; }
        }

        public int ShowBlackScreenFor
        {
            get { return Settings.ShowBlackScreenFor; }
            set { Settings.ShowBlackScreenFor = value; }
        }

        public string ApplicationWebsite => Settings.ApplicationWebsite;

        /// <summary>
        /// The time left until the countdown shows the black screen, as the countdown window shows
        /// it.
        /// </summary>
        public string CountdownTimeLeft
        {
            get { return _countdownTimeLeft; }
            private set
            {
                _countdownTimeLeft = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CountdownTimeLeft)));
            }
        }

        public Hotkey WithPhotosShortcut => new Hotkey((Keys)Settings.BlackScreenWithPhotosKey, (HotkeyModifiers)Settings.BlackScreenWithPhotosModifiers);

        public Hotkey WithoutPhotosShortcut => new Hotkey((Keys)Settings.BlackScreenWithoutPhotosKey, (HotkeyModifiers)Settings.BlackScreenWithoutPhotosModifiers);

        /// <summary>
        /// Ctrl+Alt+F10 is also what a second launch sends; both defaults are the settings' defaults
        /// too.
        /// </summary>
        public Hotkey WithPhotosDefaultShortcut => new Hotkey(Keys.F10, HotkeyModifiers.Control | HotkeyModifiers.Alt);

        public Hotkey WithoutPhotosDefaultShortcut => new Hotkey(Keys.F11, HotkeyModifiers.Control | HotkeyModifiers.Alt);

        private bool IsBlackScreenShown => _windows.Any(window => window.IsShown);

        private string DataFolderPath => Path.Combine(_application.GetLocalApplicationDataPath(), _application.GetAssemblyName());

        /// <summary>
        /// The window already covers its screen; the controller keeps only the window.
        /// </summary>
        public void Register(Screen screen, IBlackScreenWindow window)
        {
            _windows.Add(window);
        }

        public void ShowBlackScreen(bool imagesNotAllowed)
        {
            ImagesNotAllowed = imagesNotAllowed;
            _isFadingOut = false;
            // The minimum wait counts from when the screen appears, not from another photo.
            if (!IsBlackScreenShown)
            {
                _shownAt = DateTime.Now;
            }
            var flickrImage = imagesNotAllowed ? null : PickFlickrImage();
            var imageFilePath = flickrImage == null ? null : FetchFlickrImage(flickrImage);
            foreach (var window in _windows)
            {
                if (imageFilePath == null)
                {
                    window.Show();
                }
                else
                {
                    window.Show(imageFilePath, flickrImage);
                }
            }
        }

        /// <summary>
        /// Inside the minimum wait, or while a countdown holds the screen up, every window shows
        /// the time left instead.
        /// </summary>
        public void HideBlackScreen()
        {
            var now = DateTime.Now;
            var timeLeft = _shownAt.AddSeconds(SecondsToWaitBeforeHideBlackScreen) - now;
            if (_holdUntil.HasValue && _holdUntil.Value - now > timeLeft)
            {
                timeLeft = _holdUntil.Value - now;
            }
            if (timeLeft > TimeSpan.Zero)
            {
                foreach (var window in _windows)
                {
                    window.ShowTimeLeftPopup(timeLeft);
                }
                return;
            }
            HideWindows();
        }

        private void HideWindows()
        {
            foreach (var window in _windows)
            {
                window.Hide();
            }
        }

        /// <summary>
        /// Every window's fade timer and a click each ask for this; the windows fade once,
        /// together, until a new show or the end of the fade.
        /// </summary>
        public void FadeBlackScreenImagesOut()
        {
            if (_isFadingOut)
            {
                return;
            }
            _isFadingOut = true;
            foreach (var window in _windows)
            {
                window.FadeBlackScreenImageOut();
            }
        }

        public void OnBlackScreenImagesFadedOut()
        {
            _isFadingOut = false;
        }

        /// <summary>
        /// A random entry of the photo list, among those sharing a tag with the user's tags when
        /// there are any; null when none is left.
        /// </summary>
        private FlickrImage PickFlickrImage()
        {
            var tags = Tags.Select(tag => tag.Trim()).ToList();
            var flickrImages = ReadFlickrImages()
                .Where(image => tags.Count == 0 || image.Tags.Any(tag => tags.Contains(tag.Trim(), StringComparer.OrdinalIgnoreCase)))
                .ToList();
            return flickrImages.Count == 0 ? null : flickrImages[_random.Next(flickrImages.Count)];
        }

        /// <summary>
        /// Reads the list: one photo a line, fields separated by '|': image address, thumbnail
        /// address, page address, owner name, title, and tags separated by ','. An address may be
        /// relative to the list's folder. Lines with fewer fields are skipped.
        /// </summary>
        private IEnumerable<FlickrImage> ReadFlickrImages()
        {
            var listFilePath = Path.Combine(DataFolderPath, FlickrImagesListFileName);
            if (!File.Exists(listFilePath))
            {
                return Enumerable.Empty<FlickrImage>();
            }
            var listUri = new Uri(listFilePath);
            return File.ReadAllLines(listFilePath)
                .Select(line => line.Split('|'))
                .Where(fields => fields.Length >= 6)
                .Select(fields => new FlickrImage
                {
                    ImageUri = new Uri(listUri, fields[0].Trim()),
                    ThumbnailUri = new Uri(listUri, fields[1].Trim()),
                    Uri = new Uri(listUri, fields[2].Trim()),
                    OwnerName = fields[3].Trim(),
                    Title = fields[4].Trim(),
                    Tags = fields[5].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries),
                });
        }

        /// <summary>
        /// Fetches the photo into the cache file and returns its path, or null when the fetch fails.
        /// </summary>
        private string FetchFlickrImage(FlickrImage flickrImage)
        {
            var cacheFilePath = Path.Combine(DataFolderPath, FlickrImageCacheFileName);
            try
            {
                using (var webClient = new WebClient())
                {
                    webClient.DownloadFile(flickrImage.ImageUri, cacheFilePath);
                }
                return cacheFilePath;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// After ShowBlackScreenAfter minutes the black screen shows and is held for
        /// ShowBlackScreenFor minutes.
        /// </summary>
        public void StartCountdown()
        {
            _holdUntil = null;
            _showAt = DateTime.Now.AddMinutes(ShowBlackScreenAfter);
            ShowCountdownTimeLeft(_showAt.Value - DateTime.Now);
            _countdownTimer.Start();
        }

        public void StopCountdown()
        {
            _countdownTimer.Stop();
            _showAt = null;
            _holdUntil = null;
            _countdownWindow.Hide();
        }

        private void ShowCountdownTimeLeft(TimeSpan timeLeft)
        {
            CountdownTimeLeft = timeLeft.ToString(@"hh\:mm\:ss");
            if (Settings.ShowCountdown && !_countdownWindow.IsWindowVisible())
            {
                _countdownWindow.Show();
            }
        }

        private void OnCountdownTick()
        {
            var now = DateTime.Now;
            if (_showAt.HasValue)
            {
                if (now < _showAt.Value)
                {
                    ShowCountdownTimeLeft(_showAt.Value - now);
                    return;
                }
                _showAt = null;
                _countdownWindow.Hide();
                _holdUntil = now.AddMinutes(ShowBlackScreenFor);
                ShowBlackScreen(!Settings.ShowBlackScreenWithPhotos);
                return;
            }
            if (_holdUntil.HasValue && now >= _holdUntil.Value)
            {
                _holdUntil = null;
                HideWindows();
                if (Settings.RestartCountdown)
                {
                    StartCountdown();
                }
                else
                {
                    _countdownTimer.Stop();
                }
            }
        }

        public void AssignWithPhotosShortcut(Hotkey hotkey)
        {
            Settings.BlackScreenWithPhotosKey = (int)hotkey.Key;
            Settings.BlackScreenWithPhotosModifiers = (int)hotkey.Modifiers;
            RegisterShortcuts();
        }

        public void AssignWithoutPhotosShortcut(Hotkey hotkey)
        {
            Settings.BlackScreenWithoutPhotosKey = (int)hotkey.Key;
            Settings.BlackScreenWithoutPhotosModifiers = (int)hotkey.Modifiers;
            RegisterShortcuts();
        }

        private void RegisterShortcuts()
        {
            _keyboardHook.Register(WithPhotosHotkeyId, WithPhotosShortcut, () => OnShortcutPressed(false));
            _keyboardHook.Register(WithoutPhotosHotkeyId, WithoutPhotosShortcut, () => OnShortcutPressed(true));
        }

        private void OnShortcutPressed(bool imagesNotAllowed)
        {
            if (KeyboardHooksPaused)
            {
                return;
            }
            if (IsBlackScreenShown)
            {
                HideBlackScreen();
            }
            else
            {
                ShowBlackScreen(imagesNotAllowed);
            }
        }

        private NotifyIcon CreateNotifyIcon()
        {
            var localization = _application.Localization;
            var menu = new ContextMenuStrip();
            menu.Items.Add(localization.TrayIconShowBlackScreenMenuItemText, Image.FromStream(_application.GetBlackScreenImageStream()), (sender, eventArgs) => ShowBlackScreen(true));
            menu.Items.Add(localization.TrayIconShowImageBeforeBlackScreenMenuItemText, Image.FromStream(_application.GetBlackSquareImageStream()), (sender, eventArgs) => ShowBlackScreen(false));
            var hideItem = menu.Items.Add(string.Empty, Image.FromStream(_application.GetUnBlackScreenImageStream()), (sender, eventArgs) => HideBlackScreen());
            menu.Items.Add(localization.TrayIconOpenAppSettingsMenuItemText, Image.FromStream(_application.GetSettingsImageStream()), (sender, eventArgs) => _windows.First(window => window.IsMainWindow).OpenAppSettings());
            menu.Items.Add(localization.TrayIconExitMenuItemText, Image.FromStream(_application.GetExitImageStream()), (sender, eventArgs) => _application.Shutdown());
            // The hide text names the shortcut of the mode shown, as the right-click popup does.
            menu.Opening += (sender, eventArgs) => hideItem.Text = string.Format(localization.TrayIconHideBlackScreenMenuItemText, ImagesNotAllowed ? WithoutPhotosShortcut : WithPhotosShortcut);
            using (var iconStream = _application.GetBlackScreenIconStream())
            {
                var notifyIcon = new NotifyIcon
                {
                    Icon = new Icon(iconStream),
                    Text = localization.TrayIconToolTipText,
                    ContextMenuStrip = menu,
                    Visible = true,
                };
                // The tool tip promises the features on a left click: it opens the right click's menu.
                notifyIcon.MouseClick += (sender, eventArgs) => { if (eventArgs.Button == MouseButtons.Left) menu.Show(Cursor.Position); };
                return notifyIcon;
            }
        }

        /// <summary>
        /// Removes the tray icon and the shortcuts and stops the countdown.
        /// </summary>
        public void Dispose()
        {
            _countdownTimer.Dispose();
            _keyboardHook.Dispose();
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
        }
    }
}
