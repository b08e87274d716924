// Stand-in for Xamarin.Essentials' FileSystem: the phone's app folders, kept under one folder on
// this machine (ASCENT_DEVICE_DIR, else the user's local application data).
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string CacheDirectory => DeviceFolder("cache");

        public static string AppDataDirectory => DeviceFolder("data");

        static string DeviceFolder(string name)
        {
            string root = Environment.GetEnvironmentVariable("ASCENT_DEVICE_DIR") ??
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AscentMobile");
            return Directory.CreateDirectory(Path.Combine(root, name)).FullName;
        }
    }
}
