/*
 * Values ApplicationController reads and writes for timing, photo choice, the countdown and the
 * two shortcuts.
 */
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// The user's settings; each value is saved as soon as it is set.
    /// </summary>
    public interface IApplicationSettings
    {
        bool IsAppBeingLaunchedFirstTime();
        void SaveAppBeingLaunchedFirstTime(bool value);
        int SecondsToWaitBeforeHideBlackScreen { get; set; }
        /// <summary>
        /// This and the next are counted in minutes by the countdown, while the wait above is in
        /// seconds.
        /// </summary>
        int ShowBlackScreenFor { get; set; }
        int ShowBlackScreenAfter { get; set; }
        /// <summary>
        /// When empty, every listed photo may be picked.
        /// </summary>
        IEnumerable<string> Tags { get; set; }
        bool RestartCountdown { get; set; }
        bool ShowCountdown { get; set; }
        bool ShowBlackScreenWithPhotos { get; set; }
        string ApplicationWebsite { get; }
        /// <summary>
        /// Keys values and HotkeyModifiers flags stored as integers, so F10 is 121 and Ctrl+Alt is
        /// 3.
        /// </summary>
        int BlackScreenWithPhotosKey { get; set; }
        int BlackScreenWithPhotosModifiers { get; set; }
        int BlackScreenWithoutPhotosKey { get; set; }
        int BlackScreenWithoutPhotosModifiers { get; set; }
    }
}
