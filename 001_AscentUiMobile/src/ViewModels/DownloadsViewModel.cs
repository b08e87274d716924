/*
 * Lists the files in the app's cache directory and offers to open, share or delete each one. The
 * list is built once in the constructor from a snapshot of that directory, so files added
 * afterwards appear only in a newly created view model. Each command receives the chosen
 * MyFileInfo as its parameter. MyFileInfo wraps a FileInfo and exposes a display name, a size and
 * an icon key for the view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Ascent.Ui.Mobile.ViewModels
{
    public class DownloadsViewModel : ViewModelBase
    {
        /// <summary>
        /// These are fixed labels for the action menu the view shows when a file is chosen.
        /// </summary>
        public string ActionMenuTitle { get { return "What would you like to do?"; } }
        public string OpenAction { get { return "Open file"; } }
        public string ShareAction { get { return "Share file"; } }
        public string DeleteAction { get { return "Delete the file"; } }
        public string CancelAction { get { return "Cancel"; } }

        public ObservableCollection<MyFileInfo> DownloadedFiles { get; set; }

        public Command OpenFileCommand { get; }
        public Command DeleteFileCommand { get; }
        public Command ShareFileCommand { get; }
        public MyFileInfo SelectedFile { get; set; }

        public DownloadsViewModel()
        {
            // The collection is loaded before the commands are created, so DeleteFileCommand
            // always finds DownloadedFiles set.
            GetDownloadedFiles();
            OpenFileCommand = new Command(async file =>
            {
                MyFileInfo selectedFileInfo = file as MyFileInfo;
                await Launcher.OpenAsync(new OpenFileRequest(selectedFileInfo.Name, new ReadOnlyFile(selectedFileInfo.FullName)));
            });
            ShareFileCommand = new Command(async file =>
            {
                ShareFileRequest shareFileRequest = new ShareFileRequest() { Title = "Please Select" };
                shareFileRequest.File = new ShareFile((file as MyFileInfo).FullName);
                await Share.RequestAsync(shareFileRequest);
            });
            // Finds the entry whose path matches the chosen file, ignoring case, then deletes the
            // file on disk and removes that entry so the bound list updates.
            DeleteFileCommand = new Command(file =>
            {
                int indexToRemove = -1;
                for (int i = 0; i < DownloadedFiles.Count; i++)
                {
                    if (string.Compare(DownloadedFiles[i].FullName, (file as MyFileInfo).FullName, true) == 0)
                    {
                        indexToRemove = i;
                        break;
                    }
                }
                File.Delete((file as MyFileInfo).FullName);
                DownloadedFiles.RemoveAt(indexToRemove);
            });
        }

        private void GetDownloadedFiles()
        {
            DirectoryInfo cachePathInfo = new DirectoryInfo(HelperService.GetCachePath());
            List<MyFileInfo> files = new List<MyFileInfo>();
            // GetFiles lists only the top level of the cache directory; files inside subfolders
            // are not shown.
            foreach (FileInfo downloadedFile in cachePathInfo.GetFiles())
            {
                files.Add(new MyFileInfo(downloadedFile));
            }
            DownloadedFiles = new ObservableCollection<MyFileInfo>(files);
        }
    }
    public class MyFileInfo
    {
        private FileInfo _file;

        public MyFileInfo(FileInfo file)
        {
            _file = file;
        }
        public string Name { get { return _file.Name; } }
        public string FullName { get { return _file.FullName; } }
        /// <summary>
        /// Integer division truncates, so 1536 bytes shows as "1 KB" and any file under 1024 bytes
        /// shows as "0 KB".
        /// </summary>
        public string Size { get { return (_file.Length / 1024).ToString() + @" KB"; } }
        public override string ToString()
        {
            return _file.FullName;
        }
        public string Icon
        {
            get
            {
                string icon = string.Empty;
                // Upper-casing makes the match case-insensitive: "report.Pdf" gets the PDF icon.
                // Any other extension, or none at all, falls to the default icon.
                switch (_file.Extension.ToUpper())
                {
                    case ".PDF":
                        icon = @"icon_file_pdf";
                        break;
                    case ".ZIP":
                        icon = @"icon_file_zip";
                        break;
                    default:
                        icon = @"icon_file_other";
                        break;
                }
                return icon;
            }
        }
    }
}
