// Stand-in for Xamarin.Essentials' Launcher and Share: no other app here takes the file, so each
// checks that it exists, prints the request and keeps it as the last one.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static OpenFileRequest LastRequest { get; private set; }

        /// <summary>
        /// Opens nothing; it only checks that the file exists, prints the request and records it,
        /// where Xamarin.Essentials hands the file to another app to view.
        /// </summary>
        public static Task OpenAsync(OpenFileRequest request)
        {
            FileBase.HandOn("[Launcher] open", request.File);
            LastRequest = request;
            return Task.CompletedTask;
        }
    }

    public static class Share
    {
        public static ShareFileRequest LastRequest { get; private set; }

        public static Task RequestAsync(ShareFileRequest request)
        {
            FileBase.HandOn($"[Share] {request.Title}:", request.File);
            LastRequest = request;
            return Task.CompletedTask;
        }
    }

    public abstract class FileBase
    {
        protected FileBase(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }

        internal static void HandOn(string request, FileBase file)
        {
            if (file == null || !File.Exists(file.FullPath))
            {
                throw new FileNotFoundException("The file to hand on does not exist.", file?.FullPath);
            }
            Console.WriteLine($"{request} {file.FullPath}");
        }
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath) : base(fullPath)
        {
        }
    }

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath) : base(fullPath)
        {
        }
    }

    public class OpenFileRequest
    {
        public OpenFileRequest()
        {
        }

        public OpenFileRequest(string title, ReadOnlyFile file)
        {
            Title = title;
            File = file;
        }

        public string Title { get; set; }

        public ReadOnlyFile File { get; set; }
    }

    public abstract class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareFileRequest : ShareRequestBase
    {
        public ShareFile File { get; set; }
    }
}
