namespace QuadaFen.PlatformServices
{
    /// <summary>
    /// Installed app version, given by the platform head.
    /// </summary>
    public interface IVersionService
    {
        /// <summary>
        /// Four numeric parts, for example "1.0.0.0"; Utility.CheckUpdate compares them with the
        /// server's version.
        /// </summary>
        string GetVersion();
    }
}
