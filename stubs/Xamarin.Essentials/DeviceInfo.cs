// Stand-in for Xamarin.Essentials' DeviceInfo: what .NET tells of this machine; what it does not
// tell is "Unknown".
using System;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Manufacturer => "Unknown";

        public static string Model => "Unknown";

        public static string Name => Environment.MachineName;

        public static string VersionString => Environment.OSVersion.Version.ToString();

        /// <summary>
        /// Gives this machine's .NET platform name, such as Win32NT or Unix, where
        /// Xamarin.Essentials on Android gives Android.
        /// </summary>
        public static DevicePlatform Platform => new DevicePlatform(Environment.OSVersion.Platform.ToString());

        public static DeviceIdiom Idiom => new DeviceIdiom("Unknown");

        public static DeviceType DeviceType => DeviceType.Virtual;
    }

    public readonly struct DevicePlatform
    {
        readonly string devicePlatform;

        public DevicePlatform(string devicePlatform) => this.devicePlatform = devicePlatform;

        public override string ToString() => devicePlatform ?? string.Empty;
    }

    public readonly struct DeviceIdiom
    {
        readonly string deviceIdiom;

        public DeviceIdiom(string deviceIdiom) => this.deviceIdiom = deviceIdiom;

        public override string ToString() => deviceIdiom ?? string.Empty;
    }

    public enum DeviceType
    {
        Unknown = 0,
        Physical = 1,
        Virtual = 2
    }
}
