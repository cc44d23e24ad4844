/*
 * Declares eight message names, each equal to its member name, for user, app version, notice, list
 * refresh, theme, offline mode, offline queue and network state changes.
 */
namespace QuadaFen.Consts
{
    public static class MessagingCenterName
    {
        public const string UserChanged = "UserChanged";
        public const string AppVersionUpdated = "AppVersionUpdated";
        public const string NoticesUpdated = "NoticesUpdated";
        public const string RefreshList = "RefreshList";
        public const string ThemeChanged = "ThemeChanged";
        public const string OfflineModeChanged = "OfflineModeChanged";
        public const string OfflineQueueChanged = "OfflineQueueChanged";
        public const string NetworkStateChanged = "NetworkStateChanged";
    }
}
