/*
 * Implemented by ApplicationController, which shows, hides and fades the black screen on all
 * registered windows, runs the countdown and saves shortcuts to settings.
 */
using System.Collections.Generic;
using Common.Keyboard;

namespace Common
{
    /// <summary>
    /// What the windows and views ask of the controller.
    /// </summary>
    public interface IApplicationController
    {
        IBlackScreenApplication BlackScreenApplication { get; }
        bool ImagesNotAllowed { get; }
        IEnumerable<string> Tags { get; set; }
        Hotkey WithPhotosShortcut { get; }
        Hotkey WithoutPhotosShortcut { get; }
        Hotkey WithPhotosDefaultShortcut { get; }
        Hotkey WithoutPhotosDefaultShortcut { get; }
        bool KeyboardHooksPaused { get; set; }
        void ShowBlackScreen(bool imagesNotAllowed);
        /// <summary>
        /// During the minimum wait or a countdown hold, this only shows the time left on each
        /// window.
        /// </summary>
        void HideBlackScreen();
        void FadeBlackScreenImagesOut();
        /// <summary>
        /// Must be called after each fade, or later fade requests do nothing.
        /// </summary>
        void OnBlackScreenImagesFadedOut();
        void StartCountdown();
        void StopCountdown();
        void AssignWithPhotosShortcut(Hotkey hotkey);
        void AssignWithoutPhotosShortcut(Hotkey hotkey);
    }
}
