/*
 * Starts a single-instance WPF app that covers every monitor with a window, and supplies paths,
 * embedded resource streams, a dispatcher, settings and localization to the rest of the program
 * through IBlackScreenApplication. The constructor sets the thread and resource culture first.
 * OnStartup then takes a named mutex. A second instance does not open windows: it messages windows
 * of the running instance whose title contains the localized window title, or sends Ctrl+Alt+F10
 * if none was found, and then shuts down. A first instance copies the bundled image list on first
 * launch and registers one window per screen with an ApplicationController. OnExit disposes the
 * controller and the mutex.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Resources;
using Common;
using CountdownWindow = App.BlackScreen.TaskbarCornerWindow;
using Screen = System.Windows.Forms.Screen;

namespace BlackScreenDesktopWPF
{
    public partial class App : IBlackScreenApplication
    {
        /// <summary>
        /// Field initializers run before the constructor body, so Localization is already usable
        /// when ConfigureCulture reads it.
        /// </summary>
        private readonly IApplicationSettings _applicationSettings = new ApplicationSettings();
        private readonly ILocalizationService _localizationService = new Localization.LocalizationService();
        /// <summary>
        /// Readonly and created once in the constructor; GetDispatcher hands out this same
        /// instance.
        /// </summary>
        private readonly ApplicationDispatcher _appDispatcher;

        /// <summary>
        /// Held for the whole process lifetime so the name stays taken while this instance runs;
        /// disposed in OnExit.
        /// </summary>
        private Mutex _applicationMutex;
        /// <summary>
        /// Stays null when this process is a second instance that shuts down early, and OnExit
        /// relies on that.
        /// </summary>
        private ApplicationController _appController;

        public App()
        {
            this.ConfigureCulture();
            _appDispatcher = new ApplicationDispatcher();
        }

        private void ConfigureCulture()
        {
            // The language chosen in the localization service drives both the thread cultures and
            // the generated Resources culture, so localized strings match the UI language.
            var currentCultureName = this.Localization.UsedLanguage.CultureName;
            this.SetCurrentThreadCulture(currentCultureName);
            BlackScreenDesktopWPF.Properties.Resources.Culture = new System.Globalization.CultureInfo(currentCultureName);
        }

        private void SetCurrentThreadCulture(string cultureName)
        {
            try
            {
                // Any failure to build the culture is swallowed, leaving the thread on its
                // previous culture.
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(cultureName);
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(cultureName);
            }
            catch (Exception)
            {
            }
        }

        protected override void OnStartup(StartupEventArgs eventArgs)
        {
            bool createdNew;
            // createdNew is false when the named mutex already exists, which the code treats as
            // another instance already running.
            this._applicationMutex = new Mutex(true, "BlackScreen1AppMutex", out createdNew);
            if (!createdNew)
            {
                // The keystroke fallback runs only when no matching window of another instance
                // received WM_SHOWBLACKSCREEN.
                if (!this.SendWmShowBlackScreenMessageToAlreadyRunningApplication())
                {
                    this.SendCtrlAltF10Keys();
                }
                Shutdown();
                return;
            }
            // Runs before any window is created, so the copied list is in place when the
            // controller and windows start.
            this.CopyFlickrImageListFromResources();

            this._appController = new ApplicationController(this, new CountdownWindow());
            var primaryScreen = Screen.PrimaryScreen;
            // Only the primary-screen window shows in the taskbar and becomes MainWindow.
            var mainWindow = new BlackScreenWindow(this._appController, primaryScreen, true) { ShowInTaskbar = true, };
            this._appController.Register(primaryScreen, mainWindow);
            MainWindow = mainWindow;
            // Screens are matched by DeviceName to skip the primary, which was already registered,
            // so no screen gets two windows.
            foreach (var screen in Screen.AllScreens.Where(screen => screen.DeviceName != primaryScreen.DeviceName))
            {
                this._appController.Register(screen, new BlackScreenWindow(this._appController, screen, false) { ShowInTaskbar = false });
            }
        }

        private void CopyFlickrImageListFromResources()
        {
            // The first-launch flag is cleared only in OnExit of an instance that created its
            // controller, so the copy repeats on each startup until such an exit happens.
            if (!Settings.IsAppBeingLaunchedFirstTime())
            {
                return;
            }
            var fromDirectoryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FlickrImagesList");
            var toDirectoryPath = Path.Combine(this.GetLocalApplicationDataPath(), this.GetAssemblyName());
            // Any IO failure ends the copy silently, and files copied before the failure stay in
            // place.
            try
            {
                if (!Directory.Exists(fromDirectoryPath))
                {
                    return;
                }
                if (!Directory.Exists(toDirectoryPath))
                {
                    Directory.CreateDirectory(toDirectoryPath);
                }
                foreach (var fromFilePath in Directory.GetFiles(fromDirectoryPath))
                {
                    var fileName = Path.GetFileName(fromFilePath);
                    var toFilePath = Path.Combine(toDirectoryPath, fileName);
                    // Overwrites existing files of the same name in LocalApplicationData under the
                    // assembly name.
                    File.Copy(fromFilePath, toFilePath, true);
                }
            }
            catch (Exception)
            {
            }
        }

        private IEnumerable<Process> GetApplicationsOtherProcesses()
        {
            try
            {
                // Candidates are limited to processes in the same session with the same process
                // name, excluding this process.
                var currentSessionId = Process.GetCurrentProcess().SessionId;
                var currentProcessName = Process.GetCurrentProcess().ProcessName;
                var currentProcessId = Process.GetCurrentProcess().Id;
                // ToArray snapshots the session-filtered list before the id and name filter is
                // applied.
                return Process.GetProcesses()
                    .Where(c => c.SessionId == currentSessionId).ToArray()
                    .Where(proc => proc.Id != currentProcessId && proc.ProcessName == currentProcessName)
                    ;
            }
            catch (Exception)
            {
                // On failure an empty list is returned, so the caller finds no windows and falls
                // back to sending keys.
                return new List<Process>();
            }
        }

        private bool SendWmShowBlackScreenMessageToAlreadyRunningApplication()
        {
            var otherProcesses = this.GetApplicationsOtherProcesses().ToList();
            var windowTitle = BlackScreenDesktopWPF.Properties.Resources.WindowTitle;
            // A zero parent and null class and title make FindWindowEx walk top-level windows;
            // passing the previous handle as the second argument returns the next one, and zero
            // ends the loop.
            var hWnd = User32.FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, null);
            var isMessageSent = false;
            while (!hWnd.Equals(IntPtr.Zero))
            {
                var processId = 0;
                User32.GetWindowThreadProcessId(hWnd, out processId);
                // Skips windows owned by any process not in the list; with an empty list, every
                // window is skipped and the method returns false.
                if (otherProcesses.All(process => process.Id != processId))
                {
                    hWnd = User32.FindWindowEx(IntPtr.Zero, hWnd, null, null);
                    continue;
                }
                // GetWindowTextLength returns characters; the doubled value sizes the buffer and
                // is passed as its maximum length. Windows with empty titles are skipped.
                var length = User32.GetWindowTextLength(hWnd) * 2;
                if (length == 0)
                {
                    hWnd = User32.FindWindowEx(IntPtr.Zero, hWnd, null, null);
                    continue;
                }

                var title = new StringBuilder(length);
                User32.GetWindowText(hWnd, title, title.Capacity);
                // A substring match, so a title that has extra text around the localized window
                // title still matches. Every matching window is messaged, not just the first.
                if (title.ToString().Contains(windowTitle))
                {
                    // SendMessage waits until the target window has processed the message before
                    // the loop goes on.
                    User32.SendMessage(hWnd, User32.WM_SHOWBLACKSCREEN, IntPtr.Zero, IntPtr.Zero);
                    isMessageSent = true;
                }

                hWnd = User32.FindWindowEx(IntPtr.Zero, hWnd, null, null);
            }
            return isMessageSent;
        }

        /// <summary>
        /// Builds keyboard inputs by scan code, pressing Ctrl, Alt, F10 and then releasing them in
        /// reverse order, and sends them in one SendInput call.
        /// </summary>
        private void SendCtrlAltF10Keys()
        {
            // Scan codes are used rather than virtual keys because each input sets
            // KEYEVENTF_SCANCODE.
            const int SCAN_CODE_F10 = 0x44;
            const int SCAN_CODE_CTRL = 0x1D;
            const int SCAN_CODE_ALT = 0x38;

            var inputs = new User32.INPUT[6];
            inputs[0] = new User32.INPUT
            {
                type = (uint)User32.INPUTTYPE.INPUT_KEYBOARD,
                U = new User32.InputUnion()
                {
                    ki = new User32.KEYBDINPUT()
                    {
                        wScan = (User32.ScanCodeShort)SCAN_CODE_CTRL,
                        dwFlags = User32.KEYEVENTF.KEYEVENTF_SCANCODE,
                    }
                }
            };
            inputs[1] = new User32.INPUT
            {
                type = (uint)User32.INPUTTYPE.INPUT_KEYBOARD,
                U = new User32.InputUnion()
                {
                    ki = new User32.KEYBDINPUT()
                    {
                        wScan = (User32.ScanCodeShort)SCAN_CODE_ALT,
                        dwFlags = User32.KEYEVENTF.KEYEVENTF_SCANCODE,
                    }
                }
            };
            inputs[2] = new User32.INPUT
            {
                type = (uint)User32.INPUTTYPE.INPUT_KEYBOARD,
                U = new User32.InputUnion()
                {
                    ki = new User32.KEYBDINPUT()
                    {
                        wScan = (User32.ScanCodeShort)SCAN_CODE_F10,
                        dwFlags = User32.KEYEVENTF.KEYEVENTF_SCANCODE,
                    }
                }
            };
            // i=0 copies Ctrl into index 5, i=1 copies Alt into index 4, and i=2 copies F10 into
            // index 3, each with KEYEVENTF_KEYUP added. This gives the order Ctrl, Alt, F10 down,
            // then F10, Alt, Ctrl up.
            for (var i = 0; i < 3; i++)
            {
                inputs[5 - i] = inputs[i];
                inputs[5 - i].U.ki.dwFlags |= User32.KEYEVENTF.KEYEVENTF_KEYUP;
            }
            // The third argument is the size of one INPUT structure, which SendInput requires.
            User32.SendInput((uint)inputs.Length, inputs, User32.INPUT.Size);
        }

        protected override void OnExit(ExitEventArgs eventArgs)
        {
            // Only an instance that got past the mutex check disposes the controller and marks
            // first launch as done.
            if (this._appController != null)
            {
                this._appController.Dispose();
                Settings.SaveAppBeingLaunchedFirstTime(false);
            }

            if (_applicationMutex != null)
            {
                _applicationMutex.Dispose();
            }
            base.OnExit(eventArgs);
        }

        public string ApplicationExecutableFolderPath
        {
            get
            {
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        public string ApplicationExecutablePath
        {
            get
            {
                // Built from the executing assembly name plus ".exe" in the base directory, not
                // read from the running process.
                return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Assembly.GetExecutingAssembly().GetName().Name + ".exe");
            }
        }
        public string GetApplicationDataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        public string GetLocalApplicationDataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        }
        public string GetCommonApplicationDataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }

        public string GetAssemblyName()
        {
            return Assembly.GetExecutingAssembly().GetName().Name;
        }

        public IDispatcher GetDispatcher()
        {
            return this._appDispatcher;
        }

        public Stream GetBlackScreenImageStream()
        {
            // A null StreamResourceInfo gives the caller a null Stream, so callers of every getter
            // below must handle null.
            var resource = GetResourceStream(new Uri("Images/monitor_black_48x48.bmp", UriKind.Relative));
            return resource != null ? resource.Stream : null;
        }

        public Stream GetBlackSquareImageStream()
        {
            var resource = GetResourceStream(new Uri("Images/black_white_square_48x48.bmp", UriKind.Relative));
            return resource != null ? resource.Stream : null;
        }

        public Stream GetUnBlackScreenImageStream()
        {
            var resource = GetResourceStream(new Uri("Images/monitor_48x48.bmp", UriKind.Relative));
            return resource != null ? resource.Stream : null;
        }

        public Stream GetBlackScreenIconStream()
        {
            var resource = GetResourceStream(new Uri("Icons/black_screen_monitor.ico", UriKind.Relative));
            return resource != null ? resource.Stream : null;
        }

        public Stream GetExitImageStream()
        {
            var resource = GetResourceStream(new Uri("Images/exit_red_48x48.bmp", UriKind.Relative));
            return resource != null ? resource.Stream : null;
        }

        public Stream GetTransparentCursorStream()
        {
            var resource = GetResourceStream(new Uri("Cursors/transparent_cursor.cur", UriKind.Relative));
            return resource != null ? resource.Stream : null;
        }

        public Stream GetRemoveImageCursorStream()
        {
            var resource = GetResourceStream(new Uri("Cursors/remove_image_cursor_24x24.cur", UriKind.Relative));
            return resource != null ? resource.Stream : null;
        }

        public Stream GetShowImageCursorStream()
        {
            var resource = GetResourceStream(new Uri("Cursors/show_image_cursor_24x24.cur", UriKind.Relative));
            return resource != null ? resource.Stream : null;
        }

        public Stream GetSettingsImageStream()
        {
            var resource = GetResourceStream(new Uri("Images/settings_48x48.bmp", UriKind.Relative));
            return resource != null ? resource.Stream : null;
        }


        /// <summary>
        /// Explicit interface member that forwards to Application.Shutdown, so the controller can
        /// end the app through the interface.
        /// </summary>
        void IBlackScreenApplication.Shutdown()
        {
            this.Shutdown();
        }
        public IApplicationSettings Settings { get { return this._applicationSettings; } }
        public ILocalizationService Localization { get { return this._localizationService; } }

    }
}
