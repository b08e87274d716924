/*
 * Picks the app's first page at startup: the main page when application properties hold a string
 * under the BackendUri key, otherwise the activation page.
 */
using Ascent.Ui.Mobile.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ascent.Ui.Mobile
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            // Testing the key first keeps the indexer below from throwing KeyNotFoundException
            // when nothing has been stored yet.
            if (!Current.Properties.ContainsKey("BackendUri"))
            {
                MainPage = new ActivatePage();
                return;
            }
            object backendUri = Current.Properties["BackendUri"];
            // A stored null or any non-string value sends the user back to activation.
            if (backendUri == null ||
                backendUri.GetType() != typeof(string))
            {
                MainPage = new ActivatePage();
                return;
            }
            MainPage = new MainPage();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
