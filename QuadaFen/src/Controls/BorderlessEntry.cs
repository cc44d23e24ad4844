namespace QuadaFen.Controls
{
    /// <summary>
    /// The name the first-login page uses for EntryNoUnderline; it adds nothing, so whatever
    /// styles an EntryNoUnderline styles it too.
    /// </summary>
    public class BorderlessEntry : EntryNoUnderline
    {
    }
}
