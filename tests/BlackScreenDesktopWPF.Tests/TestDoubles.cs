/*
 * Supplies the doubles that the controller tests plug in. The application uses real settings and
 * texts, a temp folder and generated images; the dispatcher runs work on the calling thread; and
 * the windows record what they are asked to do. Because dispatched work runs at once, the
 * controller's effects can be seen as soon as its methods return.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using BlackScreenDesktopWPF;
using BlackScreenDesktopWPF.Localization;
using Common;
using Xunit;

// The tests share Properties.Settings, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BlackScreenDesktopWPF.Tests
{
    /// <summary>
    /// The application as App gives itself to the controller, with the real settings and texts, a
    /// folder of its own for LocalApplicationData, work run at once, and generated art.
    /// </summary>
    internal sealed class TestApplication : IBlackScreenApplication
    {
        /// <summary>
        /// Each instance creates a new folder, named by a GUID, under the temp path, so tests never
        /// see each other's files. The controller tests delete this folder in Dispose.
        /// </summary>
        public readonly string LocalApplicationDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        public int ShutdownCalls;

        /// <summary>
        /// The data folder is the assembly name under the per-instance folder; the tests write
        /// their photo list and photos there.
        /// </summary>
        public string DataFolderPath => Path.Combine(LocalApplicationDataPath, GetAssemblyName());
        public string GetLocalApplicationDataPath() => LocalApplicationDataPath;
        public string GetAssemblyName() => "BlackScreenDesktopWPF";
        public IDispatcher GetDispatcher() => new ImmediateDispatcher();
        public Stream GetBlackScreenImageStream() => BitmapStream();
        public Stream GetBlackSquareImageStream() => BitmapStream();
        public Stream GetUnBlackScreenImageStream() => BitmapStream();
        public Stream GetExitImageStream() => BitmapStream();
        public Stream GetSettingsImageStream() => BitmapStream();
        /// <summary>
        /// The cursor streams throw, so any path that loads a cursor fails the test.
        /// </summary>
        public Stream GetTransparentCursorStream() => throw new NotSupportedException();
        public Stream GetShowImageCursorStream() => throw new NotSupportedException();

        /// <summary>
        /// Unlike the other images, this stream holds an icon, saved from the stock application
        /// icon. It is rewound so readers start at its first byte.
        /// </summary>
        public Stream GetBlackScreenIconStream()
        {
            var stream = new MemoryStream();
            SystemIcons.Application.Save(stream);
            stream.Position = 0;
            return stream;
        }

        public void Shutdown() => ShutdownCalls++;
        /// <summary>
        /// These are the real settings, backed by the shared saved store, which is why the tests
        /// run one at a time.
        /// </summary>
        public IApplicationSettings Settings { get; } = new ApplicationSettings();
        public ILocalizationService Localization { get; } = new LocalizationService();

        private static Stream BitmapStream()
        {
            var stream = new MemoryStream();
            // A blank 4x4 bitmap is enough to load as an image. Position is reset because Save
            // leaves the stream at its end.
            new Bitmap(4, 4).Save(stream, ImageFormat.Bmp);
            stream.Position = 0;
            return stream;
        }
    }

    internal sealed class ImmediateDispatcher : IDispatcher
    {
        /// <summary>
        /// Both methods run the action synchronously on the caller's thread, so BeginInvoke does
        /// not defer anything.
        /// </summary>
        public void Invoke(Action proc) => proc();
        public void BeginInvoke(Action proc) => proc();
    }

    /// <summary>
    /// Records what the controller asks of a black window.
    /// </summary>
    internal sealed class TestWindow : IBlackScreenWindow
    {
        /// <summary>
        /// Holds the names of the calls in order ("Show", "ShowPhoto", "Hide", "Fade",
        /// "OpenAppSettings"), which tests compare whole or count.
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        public string ShownImageFilePath;
        /// <summary>
        /// Stays null until a time-left popup is asked for; the hide tests rely on that.
        /// </summary>
        public TimeSpan? TimeLeftShown;

        public TestWindow(IApplicationController appController, bool isMainWindow)
        {
            AppController = appController;
            IsMainWindow = isMainWindow;
        }

        public IApplicationController AppController { get; }
        public bool IsMainWindow { get; }
        public bool IsShown { get; private set; }
        public FlickrImage LastShownFlickrImage { get; private set; }

        public void Show()
        {
            Calls.Add("Show");
            IsShown = true;
            // A plain show clears the path so that it never reports the photo from an earlier
            // show. LastShownFlickrImage is left as it was.
            ShownImageFilePath = null;
        }

        public void Show(string imageFilePath, FlickrImage flickrImageToShow)
        {
            Calls.Add("ShowPhoto");
            IsShown = true;
            ShownImageFilePath = imageFilePath;
            LastShownFlickrImage = flickrImageToShow;
        }

        public void Hide()
        {
            Calls.Add("Hide");
            IsShown = false;
        }

        /// <summary>
        /// Fading only records the call; the tests report the fade's end themselves.
        /// </summary>
        public void FadeBlackScreenImageOut() => Calls.Add("Fade");
        public void ShowTimeLeftPopup(TimeSpan timeLeft) => TimeLeftShown = timeLeft;
        public void OpenAppSettings() => Calls.Add("OpenAppSettings");
    }

    internal sealed class TestCountdownWindow : ICountdownWindow
    {
        public object DataContext { get; set; }
        /// <summary>
        /// A plain field the tests read directly; Show, Hide and IsWindowVisible all go through it.
        /// </summary>
        public bool Visible;
        public void Show() => Visible = true;
        public void Hide() => Visible = false;
        public bool IsWindowVisible() => Visible;
    }
}
