/*
 * Returns the path of an "Ascent" subfolder inside the platform cache directory, creating the
 * folder first if it is missing.
 */
using System.IO;
using Xamarin.Forms;
namespace Ascent.Ui.Mobile
{
    public class HelperService
    {
        public static string GetCachePath()
        {
            string path = Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, "Ascent");
            if (!Directory.Exists(path))
            {
                // Created before returning, so callers can write files there straight away.
                Directory.CreateDirectory(path);
            }
            return path;
        }
    }
}
