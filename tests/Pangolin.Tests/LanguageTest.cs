using System.Globalization;
using System.Linq;
using System.Reflection;
using com.torvinex.sharedlang;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests
{
    // DeviceSettings.Language: a new player plays in the device's language (LocaleKeyMap's key for it) when the
    // language config has it enabled, else in English; the choice is kept in PlayerPrefs.
    public class LanguageTest : EngineTest
    {
        // DeviceSettings reads the language once a process and keeps it.
        private static void ForgetLanguage()
        {
            // This clears the cached static so the next read works the language out again. If the
            // field name stops matching, GetField returns null and SetValue throws.
            typeof(DeviceSettings).GetField("_language", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        private static string LanguageOnAFreshStart(string deviceCulture)
        {
            ForgetLanguage();
            CultureInfo culture = CultureInfo.CurrentUICulture;
            // The device's culture is faked only for the read. The old culture is put back in
            // finally, even if the read throws.
            CultureInfo.CurrentUICulture = new CultureInfo(deviceCulture);
            try
            {
                return DeviceSettings.Language;
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
        }

        public override void Dispose()
        {
            // This is cleared so that later tests in this process work the language out for
            // themselves.
            ForgetLanguage();
            base.Dispose();
        }

        [Fact]
        public void ANewPlayerGetsTheDevicesLanguageWhenTheConfigHasItEnabledElseEnglish()
        {
            LangConfig config = LangConfigHandler.Instance.Data;
            // German is enabled and French disabled, next to the languages the config already has.
            config.languages = config.languages.Concat(new[]
            {
                new Language { id = "de", defaultCulture = "de-DE", enabled = true },
                new Language { id = "fr", defaultCulture = "fr-FR", enabled = false }
            }).ToArray();

            Assert.Equal("en", LanguageOnAFreshStart("fr-FR"));
            // Falling back to English stores no choice in PlayerPrefs.
            Assert.Equal("", PlayerPrefs.GetString("Language"));
            Assert.Equal("de", LanguageOnAFreshStart("de-DE"));
            // The kept choice "de" wins over a French device even after the cache is cleared.
            Assert.Equal("de", LanguageOnAFreshStart("fr-FR"));
        }
    }
}
