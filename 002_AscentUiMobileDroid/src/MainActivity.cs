using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Ascent.Ui.Mobile.Droid
{
    /// <summary>
    /// The activity that Android starts: it sets up Xamarin.Essentials and Xamarin.Forms and
    /// loads the shared App.
    /// </summary>
    [Activity(Label = "Ascent", MainLauncher = true, Theme = "@style/Theme.AppCompat.Light.NoActionBar")]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
        }

        /// <summary>
        /// Permission answers (activation asks for the location) go to Xamarin.Essentials, which
        /// asked for them.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
