// Stand-in for the Plugin.Permissions package (not served by NuGet here): the device's permission
// prompt. A permission is Unknown until requested, then Granted; DenyNextRequest makes the next
// request answer Denied (a user refusing the prompt), Reset forgets every answer. The answers are kept
// in the device's file (DeviceState.cs), so they outlast a restart of the app.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Calendar
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation
    {
        const string StateKey = "Permissions";
        readonly object locker = new object();
        bool denyNextRequest;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            lock (locker)
                return Task.FromResult(DeviceState.Read<Dictionary<Permission, PermissionStatus>>(StateKey).TryGetValue(permission, out PermissionStatus status) ? status : PermissionStatus.Unknown);
        }

        /// <summary>
        /// The prompt needs no explanation first.
        /// </summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            return Task.FromResult(false);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            lock (locker)
            {
                var statuses = DeviceState.Read<Dictionary<Permission, PermissionStatus>>(StateKey);
                PermissionStatus answer = denyNextRequest ? PermissionStatus.Denied : PermissionStatus.Granted;
                denyNextRequest = false;
                var results = new Dictionary<Permission, PermissionStatus>();
                foreach (Permission permission in permissions)
                    statuses[permission] = results[permission] = answer;
                DeviceState.Write(StateKey, statuses);
                return Task.FromResult(results);
            }
        }

        public void DenyNextRequest()
        {
            lock (locker)
                denyNextRequest = true;
        }

        public void Reset()
        {
            lock (locker)
            {
                DeviceState.Write(StateKey, null);
                denyNextRequest = false;
            }
        }
    }
}
