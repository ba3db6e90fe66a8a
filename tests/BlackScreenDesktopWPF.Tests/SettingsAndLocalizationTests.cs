/*
 * Checks that ApplicationSettings writes each value through to the saved settings, and that
 * LocalizationService picks its language from the saved culture name. All tests use the one shared
 * settings store, so values saved here stay saved for later tests.
 */
using System.Configuration;
using BlackScreenDesktopWPF.Localization;
using Xunit;

namespace BlackScreenDesktopWPF.Tests
{
    public class SettingsAndLocalizationTests
    {
        /// <summary>
        /// Reads Properties.Settings again from what was saved.
        /// </summary>
        private static void ReloadSavedSettings()
        {
            // Properties.Settings is found by name and its Default instance is reached by
            // reflection. Reload drops in-memory values and reads back what was persisted.
            var settingsType = typeof(ApplicationSettings).Assembly.GetType("BlackScreenDesktopWPF.Properties.Settings");
            ((ApplicationSettingsBase)settingsType.GetProperty("Default").GetValue(null)).Reload();
        }

        [Fact]
        public void ApplicationSettingsSaveEachValueAndReadItBack()
        {
            var settings = new ApplicationSettings();
            settings.SaveAppLanguageCultureName("en-US");
            settings.SecondsToWaitBeforeHideBlackScreen = 7;
            settings.ShowBlackScreenAfter = 30;
            settings.ShowBlackScreenFor = 3;
            settings.Tags = new[] { "SEA", "CITY" };
            settings.ShowBlackScreenWithPhotos = false;
            settings.BlackScreenWithoutPhotosKey = 66;
            settings.BlackScreenWithoutPhotosModifiers = 6;

            // The reads below pass only if each setter saved its value rather than just holding
            // it.
            ReloadSavedSettings();

            Assert.Equal("en-US", settings.GetAppLanguageCultureName());
            Assert.Equal(7, settings.SecondsToWaitBeforeHideBlackScreen);
            Assert.Equal(30, settings.ShowBlackScreenAfter);
            Assert.Equal(3, settings.ShowBlackScreenFor);
            Assert.Equal(new[] { "SEA", "CITY" }, settings.Tags);
            Assert.False(settings.ShowBlackScreenWithPhotos);
            Assert.Equal(66, settings.BlackScreenWithoutPhotosKey);
            Assert.Equal(6, settings.BlackScreenWithoutPhotosModifiers);
        }

        [Theory]
        [InlineData("ru-RU", "ru-RU")]
        [InlineData("xx-XX", "en-US")]
        public void LocalizationUsesTheSavedLanguageElseEnglish(string savedCultureName, string usedCultureName)
        {
            // A culture with no matching language, such as "xx-XX", falls back to en-US; a known
            // culture such as "ru-RU" is used as saved.
            new ApplicationSettings().SaveAppLanguageCultureName(savedCultureName);

            Assert.Equal(usedCultureName, new LocalizationService().UsedLanguage.CultureName);
        }
    }
}
