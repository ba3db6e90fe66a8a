using System;

namespace Common
{
    /// <summary>
    /// One black window over one screen, registered with the controller.
    /// </summary>
    public interface IBlackScreenWindow
    {
        IApplicationController AppController { get; }
        bool IsMainWindow { get; }
        bool IsShown { get; }
        FlickrImage LastShownFlickrImage { get; }
        void Show();
        void Show(string imageFilePath, FlickrImage flickrImageToShow);
        void Hide();
        void FadeBlackScreenImageOut();
        void ShowTimeLeftPopup(TimeSpan timeLeft);
        void OpenAppSettings();
    }
}
