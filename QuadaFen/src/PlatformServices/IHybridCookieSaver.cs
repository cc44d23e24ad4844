namespace QuadaFen.PlatformServices
{
    /// <summary>
    /// Cookies of the H5 web views, whose session starts with the H5 login.
    /// </summary>
    public interface IHybridCookieSaver
    {
        /// <summary>
        /// Saves the cookies the platform's cookie store holds now and returns them as one
        /// "name=value; name=value" string.
        /// </summary>
        string SaveHttpCookies();

        /// <summary>
        /// Removes the saved and the live cookies, so the H5 session ends (sign-out).
        /// </summary>
        void ClearHttpCookies();
    }
}
