// Stands in for the app's backend: the server side of the H5 pages (wwwroot/h5): the H5 sign-in that
// sets the session cookie, the per-user data script the pages render from, their PDF files, the
// feedback form, and the media and app-package files handed out as URLs.
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace QuadaFen.Stubs
{
    public sealed partial class StubServer
    {
        const string H5Cookie = "h5sid";

        JsonObject H5User(HttpContext c)
        {
            var sid = c.Request.Cookies[H5Cookie];
            return sid != null && Store.H5Sessions.TryGetValue(sid, out var login) ? Store.User(login) : null;
        }

        void MapH5()
        {
            // The app opens this with the signed-in user's login name when a page reports "login".
            App.MapGet("/h5/h5login", (HttpContext c) =>
            {
                lock (Store.Lock)
                {
                    var client = Store.All("clients").FirstOrDefault(x => J.S(x["clientId"]) == Q(c, "clientId") && J.S(x["secret"]) == Q(c, "secret"));
                    var user = Store.User(Q(c, "loginName"));
                    if (client == null || user == null)
                    {
                        return Results.Content(Page("H5", "<p>Sign-in refused.</p>"), "text/html; charset=utf-8", null, 401);
                    }
                    var sid = Store.NewToken();
                    Store.H5Sessions[sid] = J.S(user["login"]);
                    c.Response.Cookies.Append(H5Cookie, sid, new CookieOptions { Path = "/", SameSite = SameSiteMode.Lax });
                    return Results.Content(Page("H5", "<p>Signed in.</p>"), "text/html; charset=utf-8");
                }
            });

            // Everything the H5 pages show, for the session's user; H5DATA = null without a session.
            App.MapGet("/h5/data.js", (HttpContext c) =>
            {
                c.Response.Headers.CacheControl = "no-store";
                lock (Store.Lock)
                {
                    var me = H5User(c);
                    if (me == null)
                    {
                        return Results.Content("var H5DATA = null;", "text/javascript; charset=utf-8");
                    }
                    var equipment = MyEquipment(me).Select(e => (JsonNode)new JsonObject
                    {
                        ["serialNumber"] = J.S(e["serialNumber"]),
                        ["machineModel"] = J.S(e["equipmentModel"]),
                        ["status"] = J.S(e["status"]),
                        ["totalHours"] = J.D(e["totalHours"]),
                        ["realtime"] = J.Clone(e["realtime"]),
                        ["usage"] = J.Clone(e["usage"]) ?? new JsonArray()
                    });
                    var data = new JsonObject
                    {
                        ["user"] = J.S(me["login"]),
                        ["english"] = Store.IsEnglish(me),
                        ["letters"] = Store.Arr("letters").DeepClone(),
                        ["manuals"] = Store.Arr("manuals").DeepClone(),
                        ["ebooks"] = Store.Arr("ebooks").DeepClone(),
                        ["equipment"] = new JsonArray(equipment.ToArray()),
                        ["parts"] = Store.Arr("parts").DeepClone(),
                        ["periodParts"] = Store.Arr("periodParts").DeepClone()
                    };
                    return Results.Content("var H5DATA = " + data.ToJsonString() + ";", "text/javascript; charset=utf-8");
                }
            });

            App.MapGet("/h5/file/{kind}", (HttpContext c, string kind) =>
            {
                JsonObject me;
                lock (Store.Lock)
                {
                    me = H5User(c);
                }
                if (me == null)
                {
                    return Results.Unauthorized();
                }
                var file = kind switch
                {
                    "ebook" => EBook(me, Q(c, "machineModel"), Q(c, "serialNumber")),
                    "manual" => Manual(me, Q(c, "contentID"), Q(c, "language")),
                    "letter" => Letter(me, Q(c, "publicationNo"), Q(c, "fileID")),
                    _ => (404, null, null, null)
                };
                return file.Code == 404 ? NotFound() : FileAnswer(c, file);
            });

            App.MapGet("/h5/feedback.html", (HttpContext c) => FeedbackForm(Q(c, "functionCode"), null));

            App.MapPost("/h5/feedback", async (HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                string functionCode = form["functionCode"], content = form["content"];
                if (string.IsNullOrWhiteSpace(content))
                {
                    return FeedbackForm(functionCode, "Please write your feedback.");
                }
                lock (Store.Lock)
                {
                    Store.Feedback.Add(new JsonObject
                    {
                        ["functionCode"] = functionCode,
                        ["content"] = content,
                        ["user"] = J.S(H5User(c)?["login"]),
                        ["createDate"] = J.Now()
                    });
                }
                return Results.Content(Page("Feedback", "<p id=\"done\">Thank you for your feedback.</p>"), "text/html; charset=utf-8");
            });

            // A minimal MP4 (an "ftyp" box) for the manual videos, and an empty package for the app update link.
            App.MapGet("/media/{name}", (string name) => Results.Bytes(
                new byte[] { 0, 0, 0, 24, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'i', (byte)'s', (byte)'o', (byte)'m', 0, 0, 2, 0,
                    (byte)'i', (byte)'s', (byte)'o', (byte)'m', (byte)'m', (byte)'p', (byte)'4', (byte)'1' }, "video/mp4", name));
            App.MapGet("/downloads/{name}", (string name) => Results.Bytes(
                new byte[] { (byte)'P', (byte)'K', 5, 6, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0 }, "application/vnd.android.package-archive", name));
        }

        static IResult FeedbackForm(string functionCode, string error) => Results.Content(Page("Feedback",
            $@"<form method=""post"" action=""/h5/feedback""><input type=""hidden"" name=""functionCode"" value=""{WebUtility.HtmlEncode(functionCode ?? "")}"">
<p>{WebUtility.HtmlEncode(functionCode ?? "")}</p><p><textarea name=""content"" id=""content"" rows=""6"" cols=""30""></textarea></p>
{(error == null ? "" : $"<p class=\"error\" id=\"error\">{WebUtility.HtmlEncode(error)}</p>")}<p><button type=""submit"" id=""send"">Send</button></p></form>"),
            "text/html; charset=utf-8");

        static string Page(string title, string body, bool dark = false) =>
            $"<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width\"><title>{title}</title>"
            + "<style>body{font-family:sans-serif;margin:1em}body.dark{background:#222;color:#eee}.error{color:#c00}</style></head>"
            + $"<body class=\"{(dark ? "dark" : "light")}\"><h1>{title}</h1>\n{body}\n</body></html>";
    }
}
