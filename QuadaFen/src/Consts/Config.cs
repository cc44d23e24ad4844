using System;

namespace QuadaFen.Consts
{
    /// <summary>
    /// Server addresses and app-wide settings. Every address is built from one host setting, the
    /// environment variable QUADAFEN_HOST (scheme, host and port, no trailing path), which defaults
    /// to http://127.0.0.1:5080.
    /// </summary>
    public static class Config
    {
        public static readonly string Host = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("QUADAFEN_HOST"))
            ? "http://127.0.0.1:5080"
            : Environment.GetEnvironmentVariable("QUADAFEN_HOST").TrimEnd('/');

        /// <summary>
        /// The app's client id and secret at the sign-in server, sent by the token call and the H5
        /// login.
        /// </summary>
        public const string ClientId = "app";
        public const string ClientSecret = "dev";

        /// <summary>
        /// REST base; ApiHelper.CurrentBaseUrl starts here until a profile's RedirectURL replaces it.
        /// </summary>
        public static readonly string BaseUrl = Host + "/api";

        /// <summary>
        /// Base of the H5 pages. The pages route after "/#"; the H5 login is the same address without
        /// "/#" followed by H5LoadingQuery.
        /// </summary>
        public static readonly string BaseH5Url = Host + "/h5/#";

        public static readonly string H5LoadingQuery = "/h5login?" + LoginParameter.ClientId + ClientId + "&" + LoginParameter.Secret + ClientSecret + "&loginName={loginName}";

        /// <summary>
        /// Sign-in page; it already carries a query, so the app model and language are appended with
        /// "&amp;".
        /// </summary>
        public static readonly string LoginUrl = Host + "/sso/login?" + LoginParameter.ClientId + ClientId;

        public static readonly string LogoutUrl = Host + "/sso/logout";

        /// <summary>
        /// Parts of the sign-in server's addresses that the login page looks for: the sign-in and
        /// process pages (contained), the page shown after sign-out (prefix) and the callback
        /// (contained in the lower-cased address, so it is lower case itself).
        /// </summary>
        public const string LoginHtml = "/sso/login";
        public const string ProcessHtml = "/sso/process";
        public static readonly string LogoutHtml = Host + "/sso/loggedout";
        public const string CallbackUrl = "/sso/callback";

        /// <summary>
        /// Folder of the local pages (terms of use, legal notices); a page name is appended.
        /// </summary>
        public static readonly string LocalUrl = Host + "/local/";

        /// <summary>
        /// Shared-access query of the log container that Logger.UploadStorage appends to a file's
        /// address, from the environment variable QUADAFEN_LOG_SAS; the app carries none of its own.
        /// </summary>
        public static readonly string LogUploadSas = Environment.GetEnvironmentVariable("QUADAFEN_LOG_SAS") ?? string.Empty;

        /// <summary>
        /// Theme passed to the sign-in pages.
        /// </summary>
        public const string AppModelLight = "light";
        public const string AppModelDark = "dark";

        /// <summary>
        /// After this long in the background the PIN is asked again. Settable for testing.
        /// </summary>
        public static int PINExpiredSeconds = 300;
    }
}
