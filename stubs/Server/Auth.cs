// Stands in for the app's backend: sign-in pages (/sso), tokens, the user's profile, lookups and feedback.
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace QuadaFen.Stubs
{
    public sealed partial class StubServer
    {
        /// <summary>The permission names the app knows; each is also a flag of CallBackinfo.</summary>
        static readonly string[] Permissions =
        {
            "WorkOrderCreate", "WorkOrderAssign", "WorkOrderExecute", "WorkOrderView", "WarrantyCardManagement",
            "EquipmentBind", "EquipmentBindRequestList", "EquipmentEdit", "EquipmentManage", "EquipmentUnBindList",
            "EquipmentUnbind", "EquipmentbindApproval", "EquipmentlMenu", "MenuServiceLetter", "MenuEBook",
            "MenuServiceManual", "MenuMachineEBook", "MenuPartsEBook", "MenuPeriodParts", "EbookPDFDownLoad",
            "MenuServiceManualSearch"
        };

        int TokenMinutes => (int)(J.L(Store.Db["settings"]?["tokenMinutes"]) ?? 60);
        int RefreshDays => (int)(J.L(Store.Db["settings"]?["refreshDays"]) ?? 7);

        /// <summary>Issues an access and a refresh token for login (caller holds the lock).</summary>
        (string Access, string Refresh) IssueTokens(string login)
        {
            var access = Store.NewToken();
            var refresh = Store.NewToken();
            Store.AccessTokens[access] = (login, DateTime.Now.AddMinutes(TokenMinutes));
            Store.RefreshTokens[refresh] = (login, DateTime.Now.AddDays(RefreshDays));
            return (access, refresh);
        }

        void MapAuth()
        {
            App.MapGet("/sso/login", (HttpContext c) => LoginForm(k => Q(c, k), null));

            App.MapPost("/sso/login", async (HttpContext c) =>
            {
                var form = await c.Request.ReadFormAsync();
                string name = form["cwsUID"], password = form["password"];
                lock (Store.Lock)
                {
                    var user = Store.All("users").FirstOrDefault(u =>
                        (string.Equals(J.S(u["login"]), name, StringComparison.OrdinalIgnoreCase)
                         || string.Equals(J.S(u["cwsid"]), name, StringComparison.OrdinalIgnoreCase))
                        && J.S(u["password"]) == password);
                    if (user == null)
                    {
                        return LoginForm(k => form[k], "Wrong user name or password.");
                    }
                    var code = Store.NewToken();
                    Store.LoginCodes[code] = (J.S(user["login"]), DateTime.Now.AddSeconds(60));
                    return Results.Redirect("/sso/callback?code=" + code);
                }
            });

            App.MapGet("/sso/process", (HttpContext c) => Results.Redirect("/sso/callback" + c.Request.QueryString));

            // The app reads the page globals `action` (must end with "Close") and `CallBackinfo` (an object).
            App.MapGet("/sso/callback", (HttpContext c) =>
            {
                var code = Q(c, "code") ?? "";
                lock (Store.Lock)
                {
                    if (!Store.LoginCodes.Remove(code, out var entry) || entry.Expires < DateTime.Now)
                    {
                        return Html("Sign-in", "<script>var action = \"loginExpired\";</script><p>The sign-in has expired. <a href=\"/sso/login?clientId=app\">Sign in again</a></p>");
                    }
                    var user = Store.User(entry.Login);
                    var tokens = IssueTokens(entry.Login);
                    var dealer = Store.Dealer(J.S(user["dealer"]));
                    var info = new JsonObject
                    {
                        ["IsCNDealer"] = J.B(user["isCNDealer"]),
                        ["UserLoginName"] = J.S(user["login"]),
                        ["CWSID"] = J.S(user["cwsid"]),
                        ["Token"] = tokens.Access,
                        ["RefreshToken"] = tokens.Refresh,
                        ["RedirectURL"] = Host(c),
                        ["TokenExpiration"] = TokenMinutes,
                        ["RefreshTokenExpiration"] = RefreshDays,
                    };
                    foreach (var p in Permissions)
                    {
                        info[p] = Store.Has(user, p);
                    }
                    info["UserName_EN"] = J.S(user["nameEN"]);
                    info["UserName_CN"] = J.S(user["nameCN"]);
                    info["DealerName_CN"] = J.S(dealer?["DealerName_CN"]);
                    info["DealerName_EN"] = J.S(dealer?["DealerName_EN"]);
                    info["PhoneNumber"] = J.S(user["mobile"]);
                    info["Email"] = J.S(user["email"]);
                    info["UserType"] = J.S(user["userType"]);
                    info["HaveLoggedApp"] = J.B(user["haveLoggedApp"]);
                    log.LogInformation("Signed in {Login}", entry.Login);
                    return Html("Sign-in", $"<script>var action = \"loginClose\";\nvar CallBackinfo = {info.ToJsonString()};</script><p>Signed in.</p>");
                }
            });

            App.MapGet("/sso/logout", () => Results.Redirect("/sso/loggedout"));
            App.MapGet("/sso/loggedout", () => Html("Signed out", "<p>You are signed out.</p>"));

            App.MapPost("/api/token", async (HttpContext c) =>
            {
                var b = await Body(c);
                var clientId = J.S(b["clientId"]) ?? Q(c, "clientId");
                var secret = J.S(b["secret"]) ?? Q(c, "secret");
                lock (Store.Lock)
                {
                    var client = Store.All("clients").FirstOrDefault(x => J.S(x["clientId"]) == clientId && J.S(x["secret"]) == secret);
                    if (client == null || Store.User(J.S(client["user"])) == null)
                    {
                        return Results.Unauthorized();
                    }
                    var tokens = IssueTokens(J.S(client["user"]));
                    return Ok(new JsonObject
                    {
                        ["accessToken"] = tokens.Access,
                        ["refreshToken"] = tokens.Refresh,
                        ["tokenExpiration"] = TokenMinutes.ToString(),
                        ["refreshTokenExpiration"] = RefreshDays.ToString()
                    });
                }
            });

            // A new access token; the refresh token itself is not rotated.
            App.MapPost("/api/token/refresh", async (HttpContext c) =>
            {
                var refresh = J.S((await Body(c))["refreshToken"]) ?? "";
                lock (Store.Lock)
                {
                    if (!Store.RefreshTokens.TryGetValue(refresh, out var r) || r.Expires < DateTime.Now)
                    {
                        return Json(Envelope(null, false, 401, "The refresh token is unknown or expired.", true), 401);
                    }
                    var access = Store.NewToken();
                    Store.AccessTokens[access] = (r.Login, DateTime.Now.AddMinutes(TokenMinutes));
                    return Ok(new JsonObject { ["accessToken"] = access });
                }
            });
        }

        /// <summary>The sign-in form; value reads clientId, AppModel and lang from the query or the posted form.</summary>
        static IResult LoginForm(Func<string, string> value, string error)
        {
            var zh = (value("lang") ?? "").StartsWith("zh");
            var hidden = string.Concat(new[] { "clientId", "AppModel", "lang" }.Select(k =>
                $"<input type=\"hidden\" name=\"{k}\" value=\"{WebUtility.HtmlEncode(value(k) ?? "")}\">"));
            var body = $@"<form method=""post"" action=""/sso/login"">{hidden}
<p><label>{(zh ? "用户名" : "User name")}<br><input type=""text"" name=""cwsUID"" id=""cwsUID""></label></p>
<p><label>{(zh ? "密码" : "Password")}<br><input type=""password"" name=""password"" id=""password""></label></p>
{(error == null ? "" : $"<p class=\"error\" id=\"error\">{WebUtility.HtmlEncode(error)}</p>")}
<p><button type=""submit"" id=""signin"">{(zh ? "登录" : "Sign in")}</button></p></form>";
            return Html(zh ? "登录" : "Sign in", body, (value("AppModel") ?? "").Contains("dark", StringComparison.OrdinalIgnoreCase));
        }

        static IResult Html(string title, string body, bool dark = false) =>
            Results.Content(Page(title, body, dark), "text/html; charset=utf-8");

        void MapUser()
        {
            App.MapGet("/api/user/dealer-info", (HttpContext c) =>
            {
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var dealer = Store.Dealer(J.S(me["dealer"]));
                    return Ok(new JsonObject
                    {
                        ["UserLoginName"] = J.S(me["login"]),
                        ["UserName_EN"] = J.S(me["nameEN"]),
                        ["UserName_CN"] = J.S(me["nameCN"]),
                        ["CWSID"] = J.S(me["cwsid"]),
                        ["MainDealer"] = J.Clone(dealer),
                        ["Dealers"] = dealer == null ? new JsonArray() : new JsonArray(J.Clone(dealer)),
                        ["Mobile"] = J.S(me["mobile"]),
                        ["Email"] = J.S(me["email"]),
                        ["Permissions"] = J.Clone(me["permissions"]) ?? new JsonArray(),
                        ["HaveLoggedApp"] = J.B(me["haveLoggedApp"])
                    });
                }
            });

            App.MapGet("/api/app/version", (HttpContext c) =>
            {
                var appType = Q(c, "appType");
                lock (Store.Lock)
                {
                    var version = J.S(Store.Db["settings"]?["appVersions"]?[appType ?? ""]);
                    return Ok(new JsonObject
                    {
                        ["code"] = version == null ? "404" : "200",
                        ["message"] = version == null ? "Unknown app type." : "OK",
                        ["result"] = version == null ? null : new JsonObject
                        {
                            ["appType"] = appType,
                            ["versionNo"] = version,
                            ["appUrl"] = Host(c) + "/downloads/app.apk"
                        }
                    });
                }
            });

            App.MapPut("/api/user/language", async (HttpContext c) =>
            {
                var b = await Body(c);
                lock (Store.Lock)
                {
                    Me(c)["language"] = J.S(b["language"]);
                    return Ok();
                }
            });

            App.MapPost("/api/user/verify-code", async (HttpContext c) =>
            {
                var mobile = J.S((await Body(c))["mobile"]);
                if (string.IsNullOrWhiteSpace(mobile))
                {
                    return Fail(400, "No mobile number.");
                }
                lock (Store.Lock)
                {
                    var login = J.S(Me(c)["login"]);
                    var code = Random.Shared.Next(100000, 1000000).ToString();
                    Store.VerifyCodes[login + "|" + mobile] = (code, DateTime.Now.AddMinutes(5));
                    // The stand-in for the text message: the code goes to the server's console.
                    log.LogInformation("Verification code for {Login} to {Mobile}: {Code}", login, mobile, code);
                    return Ok();
                }
            });

            App.MapPut("/api/user/mobile", async (HttpContext c) =>
            {
                var b = await Body(c);
                string mobile = J.S(b["mobile"]), code = J.S(b["code"]);
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var key = J.S(me["login"]) + "|" + mobile;
                    if (!Store.VerifyCodes.TryGetValue(key, out var sent) || sent.Code != code || sent.Expires < DateTime.Now)
                    {
                        return Fail(400, "The verification code is wrong or expired.");
                    }
                    Store.VerifyCodes.Remove(key);
                    me["mobile"] = mobile;
                    return Ok();
                }
            });

            App.MapPut("/api/user/email", async (HttpContext c) =>
            {
                var email = J.S((await Body(c))["email"]);
                lock (Store.Lock)
                {
                    var me = Me(c);
                    if (string.Equals(J.S(me["email"]), email, StringComparison.OrdinalIgnoreCase))
                    {
                        return Ok(new JsonObject { ["code"] = "3", ["message"] = "The email is the same as the current one." });
                    }
                    me["email"] = email;
                    return Ok(new JsonObject { ["code"] = "1", ["message"] = "Success" });
                }
            });

            App.MapPost("/api/user/have-logged-app", (HttpContext c) =>
            {
                lock (Store.Lock)
                {
                    Me(c)["haveLoggedApp"] = true;
                    return Ok();
                }
            });

            App.MapGet("/api/user/first-login", (HttpContext c) =>
            {
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var info = J.Clone(me["firstLogin"]) as JsonObject ?? new JsonObject();
                    info["email"] ??= J.S(me["email"]);
                    info["mobile"] ??= J.S(me["mobile"]);
                    return Ok(info);
                }
            });

            App.MapPut("/api/user/first-login", async (HttpContext c) =>
            {
                var b = await Body(c);
                lock (Store.Lock)
                {
                    var me = Me(c);
                    me["firstLogin"] = J.Pick(b, "jobTitle", "operatableDepartment", "department", "nationCode", "provinceId",
                        "cityId", "countyId", "detailAddress", "email", "mobile");
                    if (!string.IsNullOrEmpty(J.S(b["email"])))
                    {
                        me["email"] = J.S(b["email"]);
                    }
                    return Ok();
                }
            });

            // Lookups: List<SelectListItem>, text in the user's language.
            App.MapGet("/api/lookups/{name}", (HttpContext c, string name) =>
            {
                lock (Store.Lock)
                {
                    var me = Me(c);
                    (string list, string parentKey, string parent) = name switch
                    {
                        "job-titles" => ("jobTitles", null, null),
                        "nations" => ("nations", null, null),
                        "provinces" => ("provinces", "parent", Q(c, "nationCode")),
                        "cities" => ("cities", "parent", Q(c, "provinceId")),
                        "counties" => ("counties", "parent", Q(c, "cityId")),
                        "end-customers" => ("endCustomers", Store.SeesAll(me) ? null : "dealer", J.S(me["dealer"])),
                        "equipment-types" => ("equipmentTypes", null, null),
                        "dealers" => (null, null, null),
                        _ => ("", null, null)
                    };
                    if (list == "")
                    {
                        return NotFound();
                    }
                    var items = list == null
                        ? Store.All("dealers").Select(d => Item(J.S(d["DealerCode"]), J.S(d[Store.IsEnglish(me) ? "DealerName_EN" : "DealerName_CN"])))
                        : Store.All("lookups").Where(l => J.S(l["list"]) == list && (parentKey == null || J.S(l[parentKey]) == parent))
                            .Select(l => Item(J.S(l["value"]), Text(me, l)));
                    return Ok(new JsonArray(items.ToArray<JsonNode>()));
                }
            });

            App.MapGet("/api/service-departments/current", (HttpContext c) =>
            {
                lock (Store.Lock)
                {
                    return Ok(new JsonArray(MyDepartments(Me(c)).Select(d => J.Pick(d, "id", "departmentCode", "departmentName_CN", "departmentName_EN")).ToArray<JsonNode>()));
                }
            });

            App.MapPost("/api/service-members/search", async (HttpContext c) =>
            {
                var b = await Body(c);
                lock (Store.Lock)
                {
                    var me = Me(c);
                    var departments = J.List(b["department"]).ToHashSet();
                    var levels = J.List(b["level"]).ToHashSet();
                    var found = Store.All("members")
                        .Where(m => Store.SeesAll(me) || J.S(m["DealerCode"]) == J.S(me["dealer"]))
                        .Where(m => departments.Count == 0 || departments.Contains(J.S(m["Department"])))
                        .Where(m => levels.Count == 0 || levels.Contains(J.S(m["ServiceLevel"])))
                        .Where(m => J.Contains(m["Name"], J.S(b["name"])))
                        .Where(m => string.IsNullOrEmpty(J.S(b["onJob"])) || J.S(m["OnJob"]) == J.S(b["onJob"]))
                        .ToList();
                    var page = J.Page(found, b["offset"], b["limit"]).Select(m =>
                    {
                        var row = (JsonObject)m.DeepClone();
                        row["MD_ServiceDepartmentDto"] = J.Clone(Store.All("departments").FirstOrDefault(d => J.S(d["id"]) == J.S(m["Department"])));
                        return row;
                    });
                    return Ok(new JsonObject { ["data"] = new JsonArray(page.ToArray<JsonNode>()), ["amount"] = found.Count });
                }
            });

            App.MapGet("/api/feedback/enabled", () =>
            {
                lock (Store.Lock)
                {
                    return Ok(J.B(Store.Db["settings"]?["feedbackEnabled"]) ? "true" : "false");
                }
            });

            App.MapGet("/api/feedback/modules", () =>
            {
                lock (Store.Lock)
                {
                    var modules = Store.Arr("feedbackModules");
                    return Ok(new JsonObject { ["model"] = modules.DeepClone(), ["hasModules"] = modules.Count > 0 });
                }
            });

            App.MapGet("/api/feedback/callback", (HttpContext c) =>
                Ok(Host(c) + "/h5/feedback.html?functionCode=" + Uri.EscapeDataString(Q(c, "functionCode") ?? "")));
        }

        static JsonObject Item(string value, string text) => new JsonObject
        {
            ["Disabled"] = false, ["Group"] = null, ["Selected"] = false, ["Text"] = text, ["Value"] = value
        };

        /// <summary>The departments a user works for: the user's own list, else every department of the user's dealer.</summary>
        IEnumerable<JsonObject> MyDepartments(JsonObject me)
        {
            var own = J.List(me["departments"]).ToHashSet();
            return Store.All("departments").Where(d => own.Count > 0
                ? own.Contains(J.S(d["id"]))
                : Store.SeesAll(me) || J.S(d["dealer"]) == J.S(me["dealer"]));
        }
    }
}
