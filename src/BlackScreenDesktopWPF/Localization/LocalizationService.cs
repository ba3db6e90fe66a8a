/*
 * Chooses the UI language once, at construction, and hands out localized strings for the tray
 * icon, the window and balloon notifications. The constructor fills the language list before
 * resolving UsedLanguage, and that order matters because the lookup searches the list. Resolution
 * tries the culture name saved in ApplicationSettings, then the operating system's installed UI
 * culture, then English. SaveUsedLanguage only persists a choice, and the current instance keeps
 * its UsedLanguage.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BlackScreenDesktopWPF.Localization
{
    public class LocalizationService : Common.ILocalizationService
    {
        /// <summary>
        /// Each culture name here must be unique, or the SingleOrDefault lookups in SetUsedLanguage
        /// throw.
        /// </summary>
        private readonly List<Language> _availableLanguages = new List<Language>();

        /// <summary>
        /// DefaultLanguage finds its entry by this name, so exactly one listed language must carry
        /// it or Single throws.
        /// </summary>
        private const string DefaultLanguageName = "English";

        public LocalizationService()
        {
            SetAvailableLanguages();

            SetUsedLanguage();
        }

        private void SetAvailableLanguages()
        {
            // Clearing first keeps a repeated call from adding duplicate entries, which would make
            // the Single lookups throw.
            _availableLanguages.Clear();

            _availableLanguages.Add(new Language(DefaultLanguageName, "en-US"));
            _availableLanguages.Add(new Language("Русский", "ru-RU"));
        }

        public IEnumerable<Language> AvailableLanguages
        {
            get { return _availableLanguages; }
        }

        public Language DefaultLanguage
        {
            get
            {
                return _availableLanguages.Single(language => language.Name == DefaultLanguageName);
            }
        }

        public Language UsedLanguage { get; private set; }

        private void SetUsedLanguage()
        {
            var settings = new ApplicationSettings();

            var cultureName = settings.GetAppLanguageCultureName();

            // Matching is an exact string compare, so a saved "ru" would not select "ru-RU". A
            // missing or unknown saved value falls through to the system check.
            Language appLanguage = _availableLanguages.SingleOrDefault(language => language.CultureName == cultureName);

            if (appLanguage != null)
            {
                UsedLanguage = appLanguage;
                return;
            }

            // InstalledUICulture is the language the operating system was installed with, not the
            // user's current UI culture. For example, a Russian install with no saved setting
            // resolves to "Русский".
            var installedCulture = System.Globalization.CultureInfo.InstalledUICulture;

            Language systemLanguage = _availableLanguages.SingleOrDefault(language => language.CultureName == installedCulture.Name);

            if (systemLanguage != null)
            {
                UsedLanguage = systemLanguage;
                return;
            }

            UsedLanguage = DefaultLanguage;
        }

        /// <summary>
        /// Writes only the culture name and leaves UsedLanguage as it is. The saved value takes
        /// effect when a later instance runs SetUsedLanguage.
        /// </summary>
        public void SaveUsedLanguage(Language language)
        {
            var settings = new ApplicationSettings();

            settings.SaveAppLanguageCultureName(language.CultureName);
        }

        /// <summary>
        /// Each text property reads the generated resource class on every access instead of
        /// caching, so it returns whatever the resources yield at call time.
        /// </summary>
        public string TrayIconToolTipText
        {
            get
            {
                return Properties.Resources.TrayIconToolTipText;
            }
        }

        public string TrayIconExitMenuItemText
        {
            get
            {
                return Properties.Resources.TrayIconExitMenuItemText;
            }
        }

        public string TrayIconShowBlackScreenMenuItemText
        {
            get
            {
                return Properties.Resources.TrayIconShowBlackScreenMenuItemText;
            }
        }

        public string TrayIconHideBlackScreenMenuItemText
        {
            get
            {
                return Properties.Resources.TrayIconHideBlackScreenMenuItemText;
            }
        }

        public string TrayIconShowImageBeforeBlackScreenMenuItemText
        {
            get
            {
                return Properties.Resources.TrayIconShowImageBeforeBlackScreenMenuItemText;
            }
        }

        public string TrayIconOpenAppSettingsMenuItemText
        {
            get
            {
                return Properties.Resources.OpenAppSettings;
            }
        }

        public string WindowTitle
        {
            get
            {
                return Properties.Resources.WindowTitle;
            }
        }

        public string BaloonText
        {
            get
            {
                return Properties.Resources.BaloonText;
            }
        }

        public string BaloonTitle
        {
            get
            {
                return Properties.Resources.BaloonTitle;
            }
        }

        public string ReminderBaloonTitle
        {
            get
            {
                return Properties.Resources.ReminderBaloonTitle;
            }
        }

        public string ReminderBaloonText
        {
            get
            {
                return Properties.Resources.ReminderBaloonText;
            }
        }
    }
}
