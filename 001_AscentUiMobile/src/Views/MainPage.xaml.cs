/*
 * Takes payloads from the web view's registered callback and saves each one to the app cache under
 * the name before the first '|'. It then launches PDFs or offers the downloads page. Swipes and
 * the downloads button set the right drawer's width.
 */
using System;

using Ascent.Ui.Mobile.ViewModels;

using Xamarin.Forms;
using System.IO;
using Xamarin.Essentials;

namespace Ascent.Ui.Mobile.Views
{
	public partial class MainPage : ContentPage
	{
		private const String BASE64_MARK = ";base64,";
		private const String ZIP_MARK = "data:application/zip";
		private const String PDF_MARK = "data:application/pdf";

		public MainPage()
		{
			InitializeComponent();
			hybridWebView.RegisterAction(data => {
				SaveFileAsync(data);
			});
		}

		private async void SaveFileAsync(String url)
		{
			if (string.IsNullOrWhiteSpace(url) || url.Length < 1) { return; }

			// Expects 'name|data-url'. For example, 'report.pdf|data:application/pdf;base64,...'
			// gives the name 'report.pdf' and a second part that holds the PDF marker.
			String[] parameters = url.Split('|');
			if (parameters.Length < 2) { return; }

			String fileName = parameters[0];
			// Decodes everything after the first ";base64," marker; data without one is not saved.
			int dataStart = url.IndexOf(BASE64_MARK);
			if (dataStart < 0) { return; }
			byte[] bytes = Convert.FromBase64String(url.Substring(dataStart + BASE64_MARK.Length));

			String cachePath = HelperService.GetCachePath();
			String filePath = Path.Combine(cachePath, fileName);
			// Names such as '../x', or an absolute path, resolve outside the cache folder and are
			// dropped without writing.
			if (!IsInsideFolder(cachePath, filePath)) { return; }
			if (File.Exists(filePath))
			{
				File.Delete(filePath);
			}
			File.WriteAllBytes(filePath, bytes);

			// Only the second '|' part is checked for the PDF type, and every other type gets the
			// download prompt instead.
			if (parameters[1].Contains(PDF_MARK))
			{
				await Xamarin.Essentials.Launcher.OpenAsync(new OpenFileRequest
				{
					File = new ReadOnlyFile(filePath)
				});
				return;
			}
			else if (await this.DisplayAlert("Download Complete", "Your files have been downloaded.", "Show", "Not now"))
			{
				// The modal push is queued on the main thread and not awaited.
				Device.BeginInvokeOnMainThread(() =>
				{
					Navigation.PushModalAsync(new DownloadsPage());
				});
			}
		}

		private static bool IsInsideFolder(String basePath, String filePath)
		{
			// Resolving the base plus '.' and adding a trailing separator makes '/data/cache2/f'
			// fail against the root '/data/cache/' rather than match as a plain prefix.
			String root = Path.GetFullPath(Path.Combine(basePath ?? String.Empty, "."));
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				root += Path.DirectorySeparatorChar;
			}
			return Path.GetFullPath(filePath).StartsWith(root, StringComparison.Ordinal);
		}

        private void SwipeGestureRecognizer_Swiped_Open(object sender, SwipedEventArgs e)
        {
			rightDrawer.WidthRequest = 180;
		}

		private void SwipeGestureRecognizer_Swiped_Close(object sender, SwipedEventArgs e)
		{
			rightDrawer.WidthRequest = 12;
		}
		private async void DownloadsButton_Clicked(object sender, EventArgs e)
        {
			rightDrawer.WidthRequest = 12;

			DownloadsPage downloadsPage = new DownloadsPage();
			await Navigation.PushModalAsync(downloadsPage);
		}
	}
}
