/*
 * Runs one translation from the command line: args[0] is the authorization mode, args[1] its API
 * key or service account file, args[2] and args[3] the source and destination culture names,
 * args[4] "html" for HTML input, and each later argument one text.
 */
using Norrovia.Translations.GoogleCloudTranslate;
using System;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace Norrovia.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var provider = new GoogleCloudTranslationProvider { AuthorizationMode = args[0] };
            if (args[0] == "api-key")
                provider.ApiKey = args[1];
            else
                provider.ServiceAccountJsonFile = args[1];

            // Hashtable enumeration order is unspecified, so options are sorted by key to print in
            // a stable order.
            foreach (DictionaryEntry option in provider.GetOptions("AuthorizationMode").Cast<DictionaryEntry>().OrderBy(option => option.Key))
                Console.WriteLine($"Option {option.Key}: {option.Value}");
            Console.WriteLine("Hidden: " + string.Join(", ", provider.GetParametersToHide("AuthorizationMode", args[0])));

            var result = provider.Translate(new CultureInfo(args[2]), new CultureInfo(args[3]), args[4] == "html", args.Skip(5));
            // A failed translation prints the result's Message instead of throwing.
            Console.WriteLine(result.Succeeded ? string.Join(Environment.NewLine, result.Value) : "Failed: " + result.Message);
        }
    }
}
