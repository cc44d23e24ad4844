using QuadaFen.Resources;

namespace QuadaFen.Views
{
    /// <summary>
    /// The route FirstTimePage signs in through and the local pages its terms and privacy links
    /// show, relative to Config.LocalUrl as WebFrame.SetContent takes them (the same documents
    /// TermsOfUsePage loads).
    /// </summary>
    public static class StaticTexts
    {
        public const string LoginPage = "LoginPage";

        public static string TermsHtmlPath => AppResources.TermsOfUseContent;

        public static string PrivacyHtmlPath => AppResources.PrivacyNoticeContent;
    }
}
