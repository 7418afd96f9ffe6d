// Stands in for Xamarin.Essentials DeviceInfo, AppInfo, Connectivity, MainThread and Permissions on
// this machine, through Xamarin.Forms' Device where Forms already knows the answer.
using System;
using System.Threading.Tasks;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform
    {
        readonly string name;

        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Create(string devicePlatform) => new DevicePlatform(devicePlatform);

        public override string ToString() => name ?? "Unknown";
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Create(Xamarin.Forms.Device.RuntimePlatform);

        public static string VersionString => Environment.OSVersion.Version.ToString();
    }

    public enum AppTheme { Unspecified, Light, Dark }

    public static class AppInfo
    {
        public static AppTheme RequestedTheme => (AppTheme)(int)Xamarin.Forms.Application.Current.RequestedTheme;

        public static void ShowSettingsUI() => Opened.Add("settings:app");
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        // The app's server is reached over loopback here, so the app always has its network.
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Permissions
    {
        // The user of this phone has granted every permission the app asks for.
        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }
    }
}
