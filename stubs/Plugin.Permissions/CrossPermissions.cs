// Stands in for Plugin.Permissions 6.x (CrossPermissions.Current, CameraPermission, Abstractions.PermissionStatus).
// The permission prompt is the device's: its answer is a setting of the host, CrossPermissions.Status.
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown,
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();

        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
    }
}

namespace Plugin.Permissions
{
    public abstract class BasePermission
    {
    }

    public class CameraPermission : BasePermission
    {
    }

    public static class CrossPermissions
    {
        static readonly IPermissions current = new PermissionsImplementation();

        /// <summary>
        /// What the device holds for a permission, and what the user answers when asked: set by the host.
        /// </summary>
        public static PermissionStatus Status { get; set; } = PermissionStatus.Granted;

        public static IPermissions Current => current;
    }

    class PermissionsImplementation : IPermissions
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
        {
            return Task.FromResult(CrossPermissions.Status);
        }

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
        {
            return Task.FromResult(CrossPermissions.Status);
        }
    }
}
