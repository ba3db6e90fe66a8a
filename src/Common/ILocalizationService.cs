using BlackScreenDesktopWPF.Localization;

namespace Common
{
    /// <summary>
    /// The language in use and the texts of the tray icon.
    /// </summary>
    public interface ILocalizationService
    {
        Language UsedLanguage { get; }
        string TrayIconToolTipText { get; }
        string TrayIconExitMenuItemText { get; }
        string TrayIconShowBlackScreenMenuItemText { get; }
        string TrayIconHideBlackScreenMenuItemText { get; }
        string TrayIconShowImageBeforeBlackScreenMenuItemText { get; }
        string TrayIconOpenAppSettingsMenuItemText { get; }
        string BaloonText { get; }
        string BaloonTitle { get; }
    }
}
