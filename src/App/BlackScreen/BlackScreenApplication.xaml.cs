/*
 * Runs as the WPF application object for a single-instance black-screen tool. Construction sets
 * the thread cultures from the localization service, then creates the dispatcher. OnStartup claims
 * a named mutex; a second launch instead signals the running instance, first by messaging its
 * titled windows and, failing that, by a Ctrl+Alt+F10 key sequence, then exits. The first instance
 * builds an ApplicationController with one window per screen, and OnExit disposes the controller
 * and the mutex. The remaining members hand paths, embedded resource streams, settings and
 * localization to callers through IBlackScreenApplication.
 */
namespace App.BlackScreen
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows;
    using Common;
    using Microsoft.Win32;

    /// <summary>
    /// Interaction logic for BlackScreenApplication.xaml
    /// </summary>
    public sealed partial class BlackScreenApplication : IBlackScreenApplication
    {
        /// <summary>
        /// Field initializers run before this body, so Localization is already set when
        /// ApplyLanguage reads it; the dispatcher is created only afterwards.
        /// </summary>
        public BlackScreenApplication()
        {
            this.ApplyLanguage();
            this.dispatcher = new AppDispatcher();
        }
        private readonly AppDispatcher dispatcher;
        private System.Threading.Mutex instanceMutex;
        /// <summary>
        /// Stays null in a second instance that shuts down during OnStartup, which OnExit checks
        /// for.
        /// </summary>
        private ApplicationController controller;
        private readonly Common.IApplicationSettings settings = new ApplicationSettings();
        private readonly Common.ILocalizationService localization = new LocalizationService();

        private void ApplyLanguage()
        {
            var cultureName = this.Localization.UsedLanguage.CultureName;
            this.ApplyLanguage(cultureName: cultureName);
            // The strings follow the thread's UI culture, which an unknown culture name leaves
            // unchanged.
            BlackScreenStrings.SetResourceCulture(System.Threading.Thread.CurrentThread.CurrentUICulture);
        }

        /// <summary>
        /// Sets both the culture and the UI culture of the calling thread to the given name. Any
        /// exception, such as one from a null or unknown name, is swallowed, so startup goes on
        /// with the cultures the thread already had.
        /// </summary>
        private void ApplyLanguage(string cultureName)
        {
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(cultureName);
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(cultureName);
            }
            catch (global::System.Exception)
            {
                // ignored
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            bool createdNew;
            // Requests initial ownership of a mutex named "BlackScreen"; createdNew is false when
            // another process already created it, which marks this launch as a second instance.
            this.instanceMutex = new System.Threading.Mutex(
                 true,
                 "BlackScreen",
                 out createdNew);

            if (!createdNew)
            {
                // The hotkey is sent only when no window of another instance received the show
                // message.
                if (!this.ActivateRunningInstance())
                {
                    this.SendActivationHotkey();
                }

                // No controller or windows exist at this point, so OnExit skips the controller
                // cleanup and the first-launch flag.
                this.Shutdown();
                return;
            }
        this.controller = new ApplicationController(this, new TaskbarCornerWindow());

            var primaryScreen = System.Windows.Forms.Screen.PrimaryScreen;
            var primaryWindow = new BlackScreenWindow(this.controller, primaryScreen, true)
            {
                ShowInTaskbar = true
            };

            // The primary screen is registered first and becomes MainWindow; each other screen
            // then gets a window kept out of the taskbar.
            this.controller.Register(primaryScreen, primaryWindow);
            this.MainWindow = primaryWindow;

            foreach (var screen in System.Windows.Forms.Screen.AllScreens.Where(item => item.Primary == false))
            {
                this.controller.Register(screen, new BlackScreenWindow(this.controller, screen, false) { ShowInTaskbar = false });
            }
        }

        /// <summary>
        /// Returns processes in the current session whose name matches this one without regard to
        /// case, excluding this process by ID; a copy running in another session is not returned.
        /// </summary>
        private IEnumerable<Process> GetOtherInstances()
        {
            var sessionId = Process.GetCurrentProcess().SessionId;
            var processName = Process.GetCurrentProcess().ProcessName;
            var processId = Process.GetCurrentProcess().Id;
            var processes = Process.GetProcesses();
            var sameName = processes.Where(process => string.Equals(a: process.ProcessName, b: processName, comparisonType: StringComparison.OrdinalIgnoreCase)).ToArray();
            return sameName.Where(process => process.Id != processId && process.SessionId == sessionId);
        }

        /// <summary>
        /// Walks the top-level windows through FindWindowEx with no parent, skipping windows owned
        /// by processes other than the found instances and windows with empty titles. Each window
        /// whose title contains the localized application title is sent WM_SHOWBLACKSCREEN, and the
        /// walk continues after a match, so every such window is messaged. Returns true if any was.
        /// </summary>
        private bool ActivateRunningInstance()
        {
            var window = User32.FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, null);
            var otherInstances = this.GetOtherInstances().ToList();
            var title = BlackScreenStrings.ApplicationTitle;
            var found = false;

            while (!window.Equals(IntPtr.Zero))
            {
                var windowProcessId = 0;
                User32.GetWindowThreadProcessId(window, ref windowProcessId);
                if (otherInstances.All(process => windowProcessId != process.Id))
                {
                    window = User32.FindWindowEx(IntPtr.Zero, window, null, null);
                    continue;
                }

                // The buffer capacity is twice the reported title length; a zero length means the
                // window has no title, so it is skipped.
                var length = User32.GetWindowTextLength(window) * 2;
                if (length == 0)
                {
                    window = User32.FindWindowEx(IntPtr.Zero, window, null, null);
                    continue;
                }

                var windowText = new StringBuilder(length);
                User32.GetWindowText(window, windowText, windowText.Capacity);
                if (windowText.ToString().Contains(title))
                {
                    User32.SendMessage(window, User32.WM_SHOWBLACKSCREEN, IntPtr.Zero, IntPtr.Zero);
                    found = true;
                }

                window = User32.FindWindowEx(IntPtr.Zero, window, null, null);
            }

            return found;
        }

        private void SendActivationHotkey()
        {
            // Sends Ctrl, Alt and F10 as key-down scan codes, then the key-ups in reverse order.
            var inputs = new User32.INPUT[6];
            // Type 1 marks each entry as keyboard input.
            inputs[0].type = 1;
            inputs[0].U.ki.wScan = User32.ScanCodeShort.LCONTROL; // SCAN CODE FOR LEFT CTRL
            inputs[0].U.ki.dwFlags = User32.KEYEVENTF.SCANCODE;
            inputs[1].type = 1;
            inputs[1].U.ki.wScan = User32.ScanCodeShort.LMENU; // SCAN CODE FOR LEFT ALT
            inputs[1].U.ki.dwFlags = User32.KEYEVENTF.SCANCODE;
            inputs[2].type = 1;
            inputs[2].U.ki.wScan = User32.ScanCodeShort.F10; // SCAN CODE FOR F10
            inputs[2].U.ki.dwFlags = User32.KEYEVENTF.SCANCODE;
            // Copies entry i to index 5 - i and adds KEYUP. For example, i = 0 makes index 5 the
            // Ctrl release, and i = 2 makes index 3 the F10 release.
            for (var i = 0; i < 3; i++)
            {
                inputs[5 - i] = inputs[i];
                inputs[5 - i].U.ki.dwFlags |= User32.KEYEVENTF.KEYUP;
            }
            // The count of 6 matches the array length, and the size argument is the size of one
            // INPUT.
            User32.SendInput(6, inputs, User32.INPUT.Size);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The controller is null in an exiting second instance, so only the instance that
            // showed windows records that the first launch is over.
            if (this.controller != null)
            {
                this.controller.Dispose();
                Settings.SaveAppBeingLaunchedFirstTime(false);
            }

            this.instanceMutex?.Dispose();

            base.OnExit(e);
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
                // Joins the base directory with the executing assembly's name plus ".exe"; for an
                // assembly named BlackScreen it yields BlackScreen.exe in that folder. The path is
                // only built, not checked.
                return Path.Combine(path1: AppDomain.CurrentDomain.BaseDirectory, path2: Assembly.GetExecutingAssembly().GetName().Name + ".exe");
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
            return this.dispatcher;
        }

        public global::System.IO.Stream GetBlackScreenImageStream()
        {
            // Each getter resolves a relative pack URI into the BlackScreen assembly's Resources
            // folder. A null lookup result yields a null stream, which callers must handle.
            var resource = Application.GetResourceStream(new Uri(uriString: "/BlackScreen;component/Resources/BlackScreenIcon.ico", uriKind: UriKind.Relative));
            return resource?.Stream;
        }

        public Stream GetUnBlackScreenImageStream()
        {
            var resource = Application.GetResourceStream(new Uri(uriString: "/BlackScreen;component/Resources/UnBlackScreenIcon.ico", uriKind: UriKind.Relative));
            return resource?.Stream;
        }

        public Stream GetBlackScreenIconStream()
        {
            var resource = Application.GetResourceStream(new Uri(uriString: "/BlackScreen;component/Resources/BlackScreenApp.ico", uriKind: UriKind.Relative));
            return resource?.Stream;
        }

        public Stream GetExitImageStream()
        {
            var resource = Application.GetResourceStream(new Uri(uriString: "/BlackScreen;component/Resources/Exit.ico", uriKind: UriKind.Relative));
            return resource?.Stream;
        }

        public Stream GetTransparentCursorStream()
        {
            var resource = Application.GetResourceStream(new Uri(uriString: "/BlackScreen;component/Resources/empty_cursor.cur", uriKind: UriKind.Relative));
            return resource?.Stream;
        }

        public Stream GetRemoveImageCursorStream()
        {
            var resource = Application.GetResourceStream(new Uri(uriString: "/BlackScreen;component/Resources/RemoveImageToken.cur", uriKind: UriKind.Relative));
            return resource?.Stream;
        }

        public Stream GetShowImageCursorStream()
        {
            var resource = Application.GetResourceStream(new Uri(uriString: "/BlackScreen;component/Resources/ShowImageToken.cur", uriKind: UriKind.Relative));
            return resource?.Stream;
        }

        public Common.IApplicationSettings Settings
        {
            get
            {
                return this.settings;
            }
        }

        public ILocalizationService Localization
        {
            get
            {
                return this.localization;
            }
        }

        /// <summary>
        /// An explicit interface member, so callers holding IBlackScreenApplication can end the
        /// application through Application.Shutdown.
        /// </summary>
        void IBlackScreenApplication.Shutdown()
        {
            this.Shutdown();
        }
    }
}
