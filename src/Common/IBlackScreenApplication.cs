using System.IO;

namespace Common
{
    /// <summary>
    /// The running application as the controller and the windows see it: its folders, dispatcher,
    /// settings, texts and the art of the tray icon and the cursors.
    /// </summary>
    public interface IBlackScreenApplication
    {
        string GetLocalApplicationDataPath();
        string GetAssemblyName();
        IDispatcher GetDispatcher();
        Stream GetBlackScreenImageStream();
        Stream GetBlackSquareImageStream();
        Stream GetUnBlackScreenImageStream();
        Stream GetBlackScreenIconStream();
        Stream GetExitImageStream();
        Stream GetTransparentCursorStream();
        Stream GetShowImageCursorStream();
        Stream GetSettingsImageStream();
        void Shutdown();
        IApplicationSettings Settings { get; }
        ILocalizationService Localization { get; }
    }
}
