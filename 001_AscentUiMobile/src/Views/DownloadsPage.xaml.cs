/*
 * Code-behind for a modal downloads page that routes user gestures on file items to commands on
 * its view model. Tapping a file name opens the file, menu items share or delete it, and an item's
 * menu tap shows an action sheet whose choice selects one of those commands.
 */
using System;
using Ascent.Ui.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ascent.Ui.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DownloadsPage : ContentPage
	{
        DownloadsViewModel myvm;
		public DownloadsPage ()
		{
			InitializeComponent ();
            // Read after InitializeComponent so the binding context set up by the XAML is in
            // place; every handler below uses this reference.
            myvm = BindingContext as DownloadsViewModel;
        }

        void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        private void FileName_Tapped(object sender, EventArgs e)
        {
            TappedEventArgs te = e as TappedEventArgs;
            myvm.OpenFileCommand.Execute( te.Parameter);
        }

        private void Share_Clicked(object sender, EventArgs e)
        {
            // Menu parameters are turned into strings here, while tap handlers pass their
            // parameter as is.
            string param = (sender as MenuItem).CommandParameter.ToString();
            myvm.ShareFileCommand.Execute(param);
        }
        private void Delete_Clicked(object sender, EventArgs e)
        {
            string param = (sender as MenuItem).CommandParameter.ToString();
            myvm.DeleteFileCommand.Execute(param);
        }

        private async void ItemMenuClicked_Tapped(object sender, EventArgs e)
        {
            TappedEventArgs args = e as TappedEventArgs;
            // The sheet returns the chosen button's text, so the checks below match labels; cancel
            // or dismissal matches none and does nothing.
            var action = await DisplayActionSheet(myvm.ActionMenuTitle,
                myvm.CancelAction, myvm.DeleteAction, myvm.OpenAction, myvm.ShareAction);
                

            if (action == myvm.DeleteAction)
            {
                myvm.DeleteFileCommand.Execute(args.Parameter);
            }
            else if (action == myvm.ShareAction)
            {
                myvm.ShareFileCommand.Execute(args.Parameter);
            }
            else if (action == myvm.OpenAction)
            {
                myvm.OpenFileCommand.Execute(args.Parameter);
            }
        }
    }
}
