/*
 * Checks GoogleCloudTranslationProvider's dropdown settings and its Translate results for each
 * authorization mode. The expected translations match what the GoogleServers stub returns for
 * target "de": each text prefixed with "de: ".
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using Xunit;

namespace Norrovia.Translations.GoogleCloudTranslate.Tests
{
    public class GoogleCloudTranslationProviderTests
    {
        private static readonly CultureInfo English = new CultureInfo("en-US");

        private static readonly CultureInfo German = new CultureInfo("de-DE");

        private static readonly string[] Texts = ["Hello", "<b>World</b>"];

        /// <summary>
        /// HTML markup stays as it was because that stub only prefixes the text.
        /// </summary>
        private static readonly string[] Translated = ["de: Hello", "de: <b>World</b>"];

        [Fact]
        public void SettingsListBothModesAndHideTheOtherModesParameters()
        {
            var provider = new GoogleCloudTranslationProvider();
            // Keys are sorted before comparing because Hashtable order is unspecified.
            Assert.Equal(["api-key", "service-account"], provider.GetOptions("AuthorizationMode").Keys.Cast<string>().Order());
            Assert.Empty(provider.GetOptions("Other"));
            // Each mode hides the parameter that belongs to the other mode.
            Assert.Equal(["ApiKey"], provider.GetParametersToHide("AuthorizationMode", "service-account"));
            Assert.Equal(["ServiceAccountJsonFile"], provider.GetParametersToHide("AuthorizationMode", "api-key"));
            Assert.Empty(provider.GetSectionsToHide("AuthorizationMode", "api-key"));
        }

        [Fact]
        public void ApiKeyTranslatesTextAndHtmlOrFailsWithTheServersMessage()
        {
            var provider = new GoogleCloudTranslationProvider { AuthorizationMode = "api-key", ApiKey = "key" };
            Assert.Equal(Translated, provider.Translate(English, German, false, Texts).Value);
            // The html flag does not change the expected output, since the server reply has the
            // same form either way.
            Assert.Equal(Translated, provider.Translate(English, German, true, Texts).Value);
            provider.ApiKey = "";
            // An empty key makes the server answer 403, and the provider is expected to return
            // that message in the Result rather than throw.
            Assert.Contains("missing a valid API key", provider.Translate(English, German, false, Texts).Message);
        }

        [Fact]
        public void ServiceAccountTranslatesKeepsTheSameLanguageAndFailsWithoutItsFile()
        {
            Directory.CreateDirectory("Files");
            // The account file holds a freshly generated RSA key in PKCS#8 PEM form, so each run
            // signs with a new key.
            File.WriteAllText("Files/account.json", JsonSerializer.Serialize(new { type = "service_account", client_email = "test@example.com", private_key = RSA.Create().ExportPkcs8PrivateKeyPem(), token_uri = "https://oauth2.googleapis.com/token" }));
            // The file is written under Files but only its name is passed, and AuthorizationMode
            // is left unset, so this relies on the provider's default mode and its own folder
            // lookup.
            var provider = new GoogleCloudTranslationProvider { ServiceAccountJsonFile = "account.json" };
            Assert.Equal(Translated, provider.Translate(English, German, false, Texts).Value);
            // en-US to en-GB is expected to return the texts unchanged, with no "de: " prefix,
            // treating both as the same language.
            Assert.Equal(Texts, provider.Translate(English, new CultureInfo("en-GB"), false, Texts).Value);
            provider.ServiceAccountJsonFile = "missing.json";
            // A missing account file is expected to give a failed Result, not an exception.
            Assert.False(provider.Translate(English, German, false, Texts).Succeeded);
        }

        [Fact]
        public void UnknownModeThrows()
        {
            var provider = new GoogleCloudTranslationProvider { AuthorizationMode = "other" };
            // Unlike the failures above, an unknown mode is expected to throw rather than return a
            // failed Result.
            Assert.Throws<NotSupportedException>(() => provider.Translate(English, German, false, Texts));
        }
    }
}
