/*
 * Code-behind for the activation page that answers its ActivateViewModel's events. The view model
 * raises events to request an alert, device details or a location, and to report that activation
 * has finished. Device details and location are written back into the view model's properties
 * rather than returned. A successful completion swaps the app's root page, and a failed one shows
 * the returned message.
 */
using Ascent.Ui.Mobile.ViewModels;
using Ascent.Ui.Mobile.Views;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ascent.Ui.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivatePage : ContentPage
    {
        ActivateViewModel myvm = null;

        public ActivatePage()
        {
            InitializeComponent();
            // BindingContext is read only after InitializeComponent has built the page from its
            // XAML.
            myvm = this.BindingContext as ActivateViewModel;
            myvm.AlertUser += ShowAlert;
            myvm.GetDeviceDetails += GetDeviceDetails;
            myvm.GetGeoLocation += GetGeolocation;
            myvm.ActivationCompleted += myvm_Completed;
        }

        private void ShowAlert(string title, string message, string cancelText)
        {
            // The returned task is not awaited, so this returns before the user dismisses the
            // alert.
            this.DisplayAlert(title, message, cancelText);
        }

        private void GetDeviceDetails()
        {
            var deviceManufacturer = DeviceInfo.Manufacturer;
            var deviceModel = DeviceInfo.Model;
            var deviceName = DeviceInfo.Name;
            var deviceVersion = DeviceInfo.VersionString;
            var devicePlatform = DeviceInfo.Platform.ToString();
            var deviceIdiom = DeviceInfo.Idiom.ToString();
            var deviceType = DeviceInfo.DeviceType.ToString();
            // Joins five values with single spaces, for example manufacturer, model, name,
            // platform and version.
            myvm.DeviceId = deviceManufacturer + " " + deviceModel + " " + deviceName + " " + devicePlatform + " " + deviceVersion;
            myvm.DeviceOs = string.Format("{0} {1}", DeviceInfo.Platform, DeviceInfo.VersionString);
        }

        /// <summary>
        /// Being async void, this returns to the raising view model before any location arrives, so
        /// Lat and Lon are filled in later.
        /// </summary>
        private async void GetGeolocation()
        {
            Location location = null;
            try
            {
                var request = new GeolocationRequest
                {
                    DesiredAccuracy = GeolocationAccuracy.Default,
                    Timeout = TimeSpan.FromSeconds(5)
                };
                location = await Geolocation.GetLastKnownLocationAsync();
                if (location != null)
                {
                    // Asks for a fresh fix only when the cached one is three minutes old or more;
                    // a younger cached location is kept as is.
                    if (location.Timestamp.LocalDateTime.AddMinutes(3) <= DateTime.Now)
                    {
                        location = await Geolocation.GetLocationAsync(request);
                    }
                }
                else
                {
                    // With no cached location, the device is asked for one at default accuracy
                    // with a five-second timeout.
                    location = await Geolocation.GetLocationAsync(request);
                }
                // If no location is obtained, Lat and Lon keep whatever values they already had.
                if (location != null)
                {
                    myvm.Lat = location.Latitude;
                    myvm.Lon = location.Longitude;
                    Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Each failure is only written to the console and is not reported to the view
                // model.
                Console.WriteLine("[Activate] Geolocation not supported on device. " + fnsEx.ToString());
            }
            catch (FeatureNotEnabledException fneEx)
            {
                Console.WriteLine("[Activate] Geolocation not enabled on device. " + fneEx.ToString());
            }
            catch (PermissionException pEx)
            {
                Console.WriteLine("[Activate] Geolocation permission is rejected by user. " + pEx.ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine("[Activate] Error occurred when obtaining location. " + ex.ToString());
            }
        }

        void myvm_Completed(CompletedEventArgs args)
        {
            if (args.Success)
            {
                // Both branches marshal onto the main thread because the completion event may be
                // raised from another thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Replacing MainPage makes MainPage the app's new root, leaving this page.
                    Application.Current.MainPage = new MainPage();
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.DisplayAlert("Failed", args.Message, "Ok");
                });
            }
        }
    }
}
