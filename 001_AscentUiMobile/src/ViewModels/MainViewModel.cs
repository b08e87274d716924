/*
 * Exposes the backend address saved by activation. The constructor reads the "BackendUri" property
 * directly, so this view model must be created only after activation has stored it.
 */
using Ascent.Ui.Mobile.Views;
using Xamarin.Forms;

namespace Ascent.Ui.Mobile.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private string backendUri;
        public string BackendUri
        {
            get
            {
                return backendUri;
            }
        }
        public MainViewModel()
        {
            backendUri = Application.Current.Properties["BackendUri"].ToString();
        }
    }
}
