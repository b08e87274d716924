/*
 * Starts the app with BackendUri already stored, so it opens MainPage, and drives it as the
 * platform would. Swipes on the right drawer are raised through its recognizers. Page script is
 * imitated by calling HybridWebView.InvokeAction with "name|data URI" strings. The DownloadsPage
 * list is built from its item template. Results are checked in the cache folder and in
 * Launcher.LastRequest and Share.LastRequest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ascent.Ui.Mobile.Host;
using Ascent.Ui.Mobile.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Ascent.Ui.Mobile.Tests
{
    /// <summary>
    /// MainPage as the app opens it once an address is stored, and the Downloads page it opens.
    /// </summary>
    public class DownloadTests : PhoneTest
    {
        readonly App app;
        readonly string cacheDir;

        public DownloadTests()
        {
            // The inherited Restart stores the address and starts a new App.
            app = Restart(BackendUri);
            cacheDir = HelperService.GetCachePath();
        }

        /// <summary>
        /// Looked up on each use, so it always reads the current main page.
        /// </summary>
        Frame Drawer => app.MainPage.FindByName<Frame>("rightDrawer");

        void Swipe(SwipeDirection direction)
        {
            // Exactly one swipe recognizer must exist for the direction; SendSwiped raises it as a
            // real gesture would.
            Drawer.GestureRecognizers.OfType<SwipeGestureRecognizer>().Single(swipe => swipe.Direction == direction).SendSwiped(Drawer, direction);
        }

        DownloadsPage OpenDownloads()
        {
            // Opens the drawer first, as a user would, and then clicks Downloads; the newest modal
            // page must be the DownloadsPage.
            Swipe(SwipeDirection.Left);
            Find<Button>(app.MainPage, button => button.Text == "Downloads").SendClicked();
            return Assert.IsType<DownloadsPage>(app.MainPage.Navigation.ModalStack.Last());
        }

        /// <summary>
        /// The rows of the downloads list, made from its item template as the list's renderer does.
        /// </summary>
        static List<View> Rows(DownloadsPage page)
        {
            // Without a renderer, a CollectionView makes no item views, so each row is built here
            // from the current ItemsSource; rows made earlier are not updated, so callers call
            // again after a change.
            CollectionView list = page.FindByName<CollectionView>("downloadsCollectionView");
            return list.ItemsSource.Cast<object>().Select(file =>
            {
                View row = (View)list.ItemTemplate.CreateContent();
                row.BindingContext = file;
                // Gives the row the list as its parent, like a rendered item.
                list.AddLogicalChild(row);
                return row;
            }).ToList();
        }

        static SwipeItem SwipeItem(View row, string text)
        {
            SwipeView swipeView = row.Descendants().OfType<SwipeView>().Single();
            // The text must name exactly one item across both sides of the SwipeView.
            return swipeView.LeftItems.Concat(swipeView.RightItems).OfType<SwipeItem>().Single(item => item.Text == text);
        }

        [Fact]
        public void MainPageShowsTheStoredBackend()
        {
            Assert.Equal(BackendUri, app.MainPage.FindByName<HybridWebView>("hybridWebView").Uri);
        }

        [Fact]
        public void DownloadFromThePageIsSavedToTheCache()
        {
            HybridWebView webView = app.MainPage.FindByName<HybridWebView>("hybridWebView");
            // Any bytes do; the test checks that they arrive unchanged.
            byte[] data = { 80, 75, 3, 4, 1, 2 };
            // Accepts only the Download Complete alert; the others get their cancel answer.
            Phone.AnswerAlert = alert => alert.Title == "Download Complete";

            // A zip is written under its own name to the cache, and accepting the alert opens
            // DownloadsPage.
            webView.InvokeAction("files.zip|data:application/zip;base64," + Convert.ToBase64String(data));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(cacheDir, "files.zip")));
            Assert.IsType<DownloadsPage>(Assert.Single(app.MainPage.Navigation.ModalStack));

            // A pdf is handed to the launcher instead, and the modal stack stays at one page.
            webView.InvokeAction("payslip.pdf|data:application/pdf;base64," + Convert.ToBase64String(data));
            Assert.Equal(Path.Combine(cacheDir, "payslip.pdf"), Launcher.LastRequest.File.FullPath);
            Assert.Single(app.MainPage.Navigation.ModalStack);

            // A name that climbs out of the cache folder must not be written outside it.
            webView.InvokeAction("../outside.zip|data:application/zip;base64," + Convert.ToBase64String(data));
            Assert.False(File.Exists(Path.Combine(cacheDir, "..", "outside.zip")));

            // Neither a data URI without base64 nor a string without '|' may save a file.
            webView.InvokeAction("notes.txt|data:text/plain,abc");
            webView.InvokeAction("notes.txt;base64," + Convert.ToBase64String(data));
            Assert.Empty(Directory.GetFiles(cacheDir, "notes*"));
        }

        [Fact]
        public void DrawerOpensAndClosesAndOpensDownloads()
        {
            Swipe(SwipeDirection.Left);
            // A left swipe widens the drawer to 180, a right swipe narrows it to 12, and opening
            // Downloads leaves it narrowed.
            Assert.Equal(180, Drawer.WidthRequest);
            Swipe(SwipeDirection.Right);
            Assert.Equal(12, Drawer.WidthRequest);

            OpenDownloads();
            Assert.Equal(12, Drawer.WidthRequest);
        }

        [Fact]
        public void DownloadsListsEachCachedFile()
        {
            DownloadsPage empty = OpenDownloads();
            Assert.Empty(Rows(empty));
            // With no cached files, the list shows this text as its EmptyView.
            Assert.Equal("No files available", empty.FindByName<CollectionView>("downloadsCollectionView").EmptyView);

            File.WriteAllBytes(Path.Combine(cacheDir, "payslip.pdf"), new byte[2048]);
            File.WriteAllBytes(Path.Combine(cacheDir, "files.ZIP"), new byte[1500]);
            File.WriteAllBytes(Path.Combine(cacheDir, "notes.txt"), new byte[10]);
            // A second OpenDownloads pushes a new page, which lists the files written since the
            // first one.
            var shown = Rows(OpenDownloads()).Select(row => (
                string.Join(" ", row.Descendants().OfType<Label>().Select(label => label.Text)),
                ((FileImageSource)row.Descendants().OfType<Image>().First().Source).File));

            // Sizes are whole kilobytes rounded down: 2048 gives 2, 1500 gives 1 and 10 gives 0.
            // The icon follows the extension regardless of case, and an unknown extension gets the
            // other icon; rows are sorted here because their order is not checked.
            Assert.Equal(new[] { ("files.ZIP 1 KB", "icon_file_zip"), ("notes.txt 0 KB", "icon_file_other"), ("payslip.pdf 2 KB", "icon_file_pdf") }, shown.OrderBy(row => row.Item1));
        }

        [Fact]
        public void SwipeAndTapOpenShareAndDeleteAFile()
        {
            string file = Path.Combine(cacheDir, "payslip.pdf");
            File.WriteAllBytes(file, new byte[10]);
            DownloadsPage page = OpenDownloads();
            View row = Assert.Single(Rows(page));

            // Runs the item's command with its own parameter, as a swipe would.
            SwipeItem(row, "Open").Command.Execute(SwipeItem(row, "Open").CommandParameter);
            Assert.Equal(file, Launcher.LastRequest.File.FullPath);
            OpenFileRequest opened = Launcher.LastRequest;
            Label name = Find<Label>(row, label => label.Text == "payslip.pdf");
            name.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(name);
            // Tapping the name opens the file again, which makes a new request object.
            Assert.NotSame(opened, Launcher.LastRequest);

            SwipeItem(row, "Share").Command.Execute(SwipeItem(row, "Share").CommandParameter);
            Assert.Equal(file, Share.LastRequest.File.FullPath);

            SwipeItem(row, "Delete").Command.Execute(SwipeItem(row, "Delete").CommandParameter);
            Assert.False(File.Exists(file));
            // The rows are built anew, so an empty result shows the list dropped the deleted file.
            Assert.Empty(Rows(page));
        }

        [Fact]
        public void DotsMenuRunsTheChosenAction()
        {
            string file = Path.Combine(cacheDir, "payslip.pdf");
            File.WriteAllBytes(file, new byte[10]);
            DownloadsPage page = OpenDownloads();
            Image dots = Find<Image>(Assert.Single(Rows(page)), image => ((FileImageSource)image.Source).File == "menu_dots_vertical");
            List<string> offered = null;
            string choice = null;
            // Records every button offered, including destruction and cancel, and answers with the
            // current choice.
            Phone.AnswerActionSheet = sheet =>
            {
                offered = sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).ToList();
                return choice;
            };
            void Choose(string button)
            {
                choice = button;
                dots.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(dots);
            }

            OpenFileRequest opened = Launcher.LastRequest;
            ShareFileRequest shared = Share.LastRequest;
            // Cancel must change nothing: no open, no share, and the file is kept.
            Choose("Cancel");
            // Buttons come first, then the destructive Delete, then Cancel.
            Assert.Equal(new[] { "Open file", "Share file", "Delete the file", "Cancel" }, offered);
            Assert.Same(opened, Launcher.LastRequest);
            Assert.Same(shared, Share.LastRequest);
            Assert.True(File.Exists(file));

            Choose("Open file");
            Assert.Equal(file, Launcher.LastRequest.File.FullPath);
            Choose("Share file");
            Assert.Equal(file, Share.LastRequest.File.FullPath);
            Choose("Delete the file");
            Assert.False(File.Exists(file));
            Assert.Empty(Rows(page));
        }

        [Fact]
        public void BackClosesDownloads()
        {
            Find<Button>(OpenDownloads(), button => button.Text == "Back").SendClicked();
            // Back closes the DownloadsPage and leaves no modal page.
            Assert.Empty(app.MainPage.Navigation.ModalStack);
        }
    }
}
