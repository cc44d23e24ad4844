// Stands in for the app's backend: an ASP.NET Core minimal API on loopback that answers the REST paths
// ApiHelper calls (under /api), the sign-in pages (/sso) and the H5 pages the app's web views open
// (/h5, /local). Data lives in memory (Store), seeded from seed.json beside the program.
//   dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--seed path/to/seed.json]
// In-process: await using var server = StubServer.Start("http://127.0.0.1:5099"); (a fresh seed each time)
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;

namespace QuadaFen.Stubs
{
    public sealed partial class StubServer : IAsyncDisposable
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        public WebApplication App { get; }
        public Store Store { get; }
        public string Url { get; }
        ILogger log;

        /// <summary>Paths under /api that answer without a bearer token.</summary>
        static readonly string[] OpenPaths = { "/api/token", "/api/token/refresh", "/api/app/version", "/api/feedback/callback" };

        StubServer(string url, Store store)
        {
            Url = url;
            Store = store;
            var root = AppContext.BaseDirectory;
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
            {
                ContentRootPath = root,
                WebRootPath = Path.Combine(root, "wwwroot")
            });
            builder.WebHost.UseUrls(url);
            builder.Logging.ClearProviders();
            builder.Logging.AddSimpleConsole(o => o.SingleLine = true);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Logging.AddFilter("StubServer", LogLevel.Information);
            App = builder.Build();
            log = App.Services.GetRequiredService<ILoggerFactory>().CreateLogger("StubServer");

            App.Use(CheckBearer);
            App.UseDefaultFiles();
            App.UseStaticFiles(new StaticFileOptions
            {
                FileProvider = new PhysicalFileProvider(Path.Combine(root, "wwwroot")),
                OnPrepareResponse = c => c.Context.Response.Headers.CacheControl = "no-store"
            });
            MapAuth();
            MapUser();
            MapWorkOrders();
            MapEquipment();
            MapRecords();
            MapH5();
        }

        /// <summary>Starts the server on url with a fresh copy of the seed (seed.json beside the program by default).</summary>
        public static StubServer Start(string url = DefaultUrl, string seedPath = null)
        {
            var server = new StubServer(url, Store.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json")));
            server.App.StartAsync().GetAwaiter().GetResult();
            return server;
        }

        public async ValueTask DisposeAsync()
        {
            await App.StopAsync();
            await App.DisposeAsync();
        }

        public static async Task Main(string[] args)
        {
            string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            await using var server = Start(Arg("--urls") ?? DefaultUrl, Arg("--seed"));
            server.log.LogInformation("Stand-in backend listening on {Url}", server.Url);
            await server.App.WaitForShutdownAsync();
        }

        async Task CheckBearer(HttpContext c, Func<Task> next)
        {
            var path = c.Request.Path.Value ?? "";
            if (path.StartsWith("/api/", StringComparison.OrdinalIgnoreCase) && !OpenPaths.Contains(path.ToLowerInvariant()))
            {
                var header = c.Request.Headers.Authorization.ToString();
                var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
                JsonObject user = null;
                lock (Store.Lock)
                {
                    if (token != null && Store.AccessTokens.TryGetValue(token, out var t) && t.Expires > DateTime.Now)
                    {
                        user = Store.User(t.Login);
                    }
                }
                if (user == null)
                {
                    c.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    c.Response.ContentType = "application/json";
                    await c.Response.WriteAsync(Envelope(null, false, 401, "The access token is missing or expired.", true).ToJsonString());
                    return;
                }
                c.Items["user"] = user;
            }
            await next();
        }

        // ---- helpers shared by the endpoint files ----

        static JsonObject Me(HttpContext c) => (JsonObject)c.Items["user"];

        /// <summary>The server's own address as the request reached it, e.g. http://127.0.0.1:5080.</summary>
        static string Host(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}";

        static async Task<JsonObject> Body(HttpContext c)
        {
            try
            {
                return await JsonNode.ParseAsync(c.Request.Body, Store.Options) as JsonObject ?? new JsonObject(Store.Options);
            }
            catch (JsonException)
            {
                return new JsonObject(Store.Options);
            }
        }

        static JsonObject Envelope(JsonNode result, bool success, int code = 0, string message = null, bool unauthorized = false) => new JsonObject
        {
            ["result"] = result?.Parent != null ? result.DeepClone() : result,
            ["success"] = success,
            ["error"] = success ? null : new JsonObject { ["code"] = code, ["message"] = message, ["details"] = null },
            ["unAuthorizedRequest"] = unauthorized,
            ["targetUrl"] = null
        };

        static IResult Json(JsonNode node, int status = 200) =>
            Results.Content(node?.ToJsonString() ?? "null", "application/json; charset=utf-8", null, status);

        /// <summary>The usual answer: { result, success: true, error: null, ... }.</summary>
        static IResult Ok(JsonNode result = null) => Json(Envelope(result, true));

        /// <summary>A domain failure: HTTP 200 with success false and error.code (Consts/DcpErrorCode.cs).</summary>
        static IResult Fail(int code, string message) => Json(Envelope(null, false, code, message));

        static IResult NotFound() => Results.NotFound();

        static string Q(HttpContext c, string name) => c.Request.Query[name].FirstOrDefault();

        /// <summary>Text in the user's language from a seed item holding "cn" and "en".</summary>
        static string Text(JsonObject user, JsonNode item) => J.S(item?[Store.IsEnglish(user) ? "en" : "cn"]) ?? J.S(item?["cn"]);
    }
}
