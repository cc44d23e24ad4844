using QuadaFen.Consts;
using QuadaFen.Resources;

namespace QuadaFen.Views
{
    /// <summary>
    /// The route FirstTimePage signs in through and the local pages its terms and privacy links
    /// show (the same documents TermsOfUsePage loads from Config.LocalUrl).
    /// </summary>
    public static class StaticTexts
    {
        public const string LoginPage = "LoginPage";

        public static string TermsHtmlPath => Config.LocalUrl + AppResources.TermsOfUseContent;

        public static string PrivacyHtmlPath => Config.LocalUrl + AppResources.PrivacyNoticeContent;
    }
}
