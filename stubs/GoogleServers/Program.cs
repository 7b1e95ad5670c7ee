// Stand-in for Google's OAuth token server and Cloud Translation v2 API.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Norrovia.Stubs.GoogleServers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = WebApplication.Create(args);
            // Any request gets a fixed token here, while Google's token server first checks the
            // signed assertion.
            app.MapPost("/token", () => new { access_token = "stand-in", token_type = "Bearer", expires_in = 3600 });
            app.MapMethods("/language/translate/v2", ["GET", "POST"], Translate);
            app.Run();
        }

        private static async Task<IResult> Translate(HttpRequest request)
        {
            string[] texts = request.Query["q"];
            string target = request.Query["target"];
            if (request.Method == "POST")
            {
                var body = request.Headers.ContentEncoding == "gzip" ? new GZipStream(request.Body, CompressionMode.Decompress) : request.Body;
                var json = (await JsonDocument.ParseAsync(body)).RootElement;
                texts = json.GetProperty("q").EnumerateArray().Select(text => text.GetString()).ToArray();
                target = json.GetProperty("target").GetString();
            }

            // Any non-empty key or Bearer header passes, whereas the real API rejects invalid keys
            // and tokens.
            if (string.IsNullOrEmpty(request.Query["key"]) && !request.Headers.Authorization.ToString().StartsWith("Bearer "))
                return Results.Json(new { error = new { code = 403, message = "The request is missing a valid API key." } }, statusCode: 403);
            return Results.Json(new { data = new { translations = texts.Select(text => new { translatedText = $"{target}: {text}" }) } });
        }
    }
}
