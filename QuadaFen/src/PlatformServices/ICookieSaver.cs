namespace QuadaFen.PlatformServices
{
    /// <summary>
    /// Keeps the sign-in web view's cookies across app runs.
    /// </summary>
    public interface ICookieSaver
    {
        /// <summary>
        /// Puts the saved cookies back into the platform's cookie store.
        /// </summary>
        void LoadHttpCookies();

        /// <summary>
        /// Saves the cookies the platform's cookie store holds now.
        /// </summary>
        void SaveHttpCookies();
    }
}
