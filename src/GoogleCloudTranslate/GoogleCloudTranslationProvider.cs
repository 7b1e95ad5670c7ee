/*
 * Translates batches of strings from one culture to another through Google Cloud Translation,
 * authenticating either with a service-account credential or with an API key. The add-in
 * parameters hold the chosen mode, a service-account JSON file path and an API key. The drop-down
 * callbacks offer the two modes and hide whichever credential field the selected mode does not
 * use. Translate dispatches on the mode to one of two private methods; each builds a new client on
 * every call and turns any exception into a failed Result carrying only its message. Both paths
 * reduce cultures to two-letter ISO language codes before calling the service.
 */
using Norrovia.Content.ExternalTranslations;
using Norrovia.Core;
using Norrovia.Extensibility.AddIns;
using Norrovia.Extensibility.Editors;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Translate.v2;
using Google.Apis.Translate.v2.Data;
using TranslationsResource = Google.Apis.Translate.v2.TranslationsResource;
using Google.Apis.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Norrovia.Translations.GoogleCloudTranslate
{
    [AddInName("GoogleCloudTranslationProvider")]
    [AddInDescription("Google cloud translation provider")]
    public class GoogleCloudTranslationProvider : TranslationProvider, IDropDownOptionActions
    {
        /// <summary>
        /// Serves both as the stored drop-down key and as a switch label in Translate and
        /// GetParametersToHide, so changing it also changes the accepted configuration value.
        /// </summary>
        private const string AuthenticationModeServiceAccount = "service-account";

        private const string AuthenticationModeApiKey = "api-key";

        /// <summary>
        /// Defaults to the service-account mode, so an unconfigured instance takes the
        /// credential-file or application-default path.
        /// </summary>
        [AddInParameter("AuthorizationMode")]
        [AddInParameterEditor(typeof(DropDownParameterEditor), "SortBy=Key")]
        [AddInLabel("Authentication Mode")]
        public string AuthorizationMode { get; set; } = AuthenticationModeServiceAccount;


        [AddInParameter("ServiceAccountJsonFile")]
        [AddInParameterEditor(typeof(FileSelectEditor), "")]
        [AddInLabel("Service account json file")]
        public string ServiceAccountJsonFile { get; set; }

        [AddInParameter("ApiKey")]
        [AddInParameterEditor(typeof(TextParameterEditor), "inputClass=std")]
        [AddInLabel("Api key")]
        public string ApiKey { get; set; }
        /// <summary>
        /// Hashtable keys are the values stored in AuthorizationMode and its values are the display
        /// labels; any other drop-down name gets an empty table.
        /// </summary>
        public Hashtable GetOptions(string dropdownName)
        {
            Hashtable options = new Hashtable();
            if (dropdownName == "AuthorizationMode")
            {
                options.Add(AuthenticationModeServiceAccount, "Service account");
                options.Add(AuthenticationModeApiKey, "API key");
            }

            return options;
        }

        /// <summary>
        /// Hides the credential field that belongs to the other mode; an unrecognised option key
        /// hides nothing.
        /// </summary>
        public List<string> GetParametersToHide(string dropdownName, string optionKey)
        {
            List<string> parametersToHide = new List<string>();
            if (dropdownName == "AuthorizationMode")
            {
                switch (optionKey)
                {
                    case AuthenticationModeServiceAccount:
                        parametersToHide.Add("ApiKey");
                        break;
                    case AuthenticationModeApiKey:
                        parametersToHide.Add("ServiceAccountJsonFile");
                        break;
                }
            }

            return parametersToHide;
        }

        public List<string> GetSectionsToHide(string dropdownName, string optionKey) => new List<string>();

        /// <inheritdoc />
        public override Result<IEnumerable<string>> Translate(CultureInfo sourceLanguageInfo, CultureInfo destinationLanguageInfo, bool htmlText, IEnumerable<string> sourceText)
        {
            // An unrecognised mode throws instead of returning a failed Result, so callers see an
            // exception rather than a Result.Fail.
            switch (AuthorizationMode)
            {
                case AuthenticationModeServiceAccount:
                    return TranslateUsingServiceAccount(sourceLanguageInfo, destinationLanguageInfo, htmlText, sourceText);
                case AuthenticationModeApiKey:
                    return TranslateUsingApiKey(sourceLanguageInfo, destinationLanguageInfo, htmlText, sourceText);
                default:
                    throw new NotSupportedException($"The value '{AuthorizationMode}' doesn't supported for 'AuthorizationMode'");
            }
        }

        private Result<IEnumerable<string>> TranslateUsingServiceAccount(CultureInfo sourceLanguageInfo, CultureInfo destinationLanguageInfo, bool htmlText, IEnumerable<string> sourceText)
        {
            string source = GetLanguage(sourceLanguageInfo);
            string target = GetLanguage(destinationLanguageInfo);

            // Compares only language codes, so en-US to en-GB returns the input unchanged without
            // a service call.
            if (string.Equals(target, source))
            {
                return Result.Ok(sourceText);
            }

            try
            {
                Google.Cloud.Translation.V2.TranslationClient client = Google.Cloud.Translation.V2.TranslationClient.Create(GetServiceAccountCredentials(), Google.Cloud.Translation.V2.TranslationModel.NeuralMachineTranslation);
                // The target code is passed before the source code, and htmlText selects
                // HTML-aware translation or plain-text translation.
                var translations = htmlText ? client.TranslateHtml(sourceText, target, source) : client.TranslateText(sourceText, target, source);
                return Result.Ok(translations.Select(translation => translation.TranslatedText));

            }
            catch (Exception e)
            {
                // Only the exception message is kept; the stack trace and inner exceptions are
                // dropped.
                return Result.Fail<IEnumerable<string>>(e.Message);
            }
        }

        private GoogleCredential GetServiceAccountCredentials()
        {
            GoogleCredential credentials = null;
            if (!string.IsNullOrEmpty(ServiceAccountJsonFile))
            {
                // The configured path is resolved under the mapped /Files/ folder; forward slashes
                // become backslashes and the outer backslashes are trimmed so Path.Combine does
                // not treat it as rooted, e.g. "/System/key.json" becomes "System\key.json" inside
                // that folder.
                credentials = GoogleCredential.FromFile(System.IO.Path.Combine(Context.Current.Server.MapPath("/Files/").Trim('\\'), ServiceAccountJsonFile.Replace('/', '\\').Trim('\\')));
            }

            // With no file configured, falls back to the environment's application-default
            // credentials.
            return credentials ?? GoogleCredential.GetApplicationDefault();
        }

        private Result<IEnumerable<string>> TranslateUsingApiKey(CultureInfo sourceLanguageInfo, CultureInfo destinationLanguageInfo, bool htmlText, IEnumerable<string> sourceText)
        {
            try
            {
                var service = new TranslateService(new BaseClientService.Initializer() { ApiKey = ApiKey });
                // Repeatable wraps the whole batch so every source string goes out in a single
                // request.
                var request = service.Translations.List(new Repeatable<string>(sourceText), GetLanguage(destinationLanguageInfo));
                request.Source = GetLanguage(sourceLanguageInfo);
                // HTML format lets the service leave markup intact, while text format treats the
                // input as plain text.
                request.Format = htmlText ? TranslationsResource.ListRequest.FormatEnum.Html : TranslationsResource.ListRequest.FormatEnum.Text;
                var response = request.Execute();
                return Result.Ok(response.Translations.Select(translation => translation.TranslatedText));
            }
            catch (Exception e)
            {
                return Result.Fail<IEnumerable<string>>(e.Message);
            }
        }

        /// <summary>
        /// Drops any region or script part, e.g. pt-BR becomes "pt", so regional variants map to
        /// one service language.
        /// </summary>
        private string GetLanguage(CultureInfo languageInfo) => languageInfo.TwoLetterISOLanguageName;
    }
}
