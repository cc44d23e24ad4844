using QuadaFen.Util;

namespace QuadaFen.Views
{
    /// <summary>
    /// A legal notice (the privacy notice) shown like the terms of use: content names the local
    /// document under Config.LocalUrl and title becomes the page title.
    /// </summary>
    public class LegalNoticePage : TermsOfUsePage
    {
        public LegalNoticePage(string content, string title) : base(content, title)
        {
            Logger.o.Info("LegalNoticePage() " + content);
        }
    }
}
