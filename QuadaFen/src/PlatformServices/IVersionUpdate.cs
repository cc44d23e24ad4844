namespace QuadaFen.PlatformServices
{
    /// <summary>
    /// Starts the platform's update of the app.
    /// </summary>
    public interface IVersionUpdate
    {
        /// <summary>
        /// Fetches and installs the build at appUrl, the address the version check returned.
        /// </summary>
        void VersionUpdated(string appUrl);
    }
}
