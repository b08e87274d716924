/*
 * Drives the device activation screen. The activation code setter checks the code's length and
 * turns activation on or off. The activate command gathers device and location data through
 * delegates the host assigns, posts a JSON request to the backend and reports the result. On
 * success, the backend address returned by the server is saved in the application's persisted
 * properties under the key that MainViewModel reads. Delegates and the completion callback that
 * are left unassigned are skipped. IsBusy and CanActivate are kept in step so activation stays
 * disabled while a request is running.
 */
using System;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;

namespace Ascent.Ui.Mobile.ViewModels
{

    public class ActivateViewModel : ViewModelBase
    {
        private string _activationCode;
        private string _activationCodeCheck;
        private bool _canActivate;

        /// <summary>
        /// Called at the end of an activation attempt, on both the success and the failure path,
        /// with the outcome and any message for the user.
        /// </summary>
        public ViewModelBase.Completed ActivationCompleted;
        public delegate void GetGeoLocationDelegate();
        public delegate void GetDeviceDetailsDelegate();
        /// <summary>
        /// These are invoked synchronously just before the request is built, so any DeviceId,
        /// DeviceOs, Lat or Lon they set synchronously ends up in the payload.
        /// </summary>
        public GetGeoLocationDelegate GetGeoLocation;
        public GetDeviceDetailsDelegate GetDeviceDetails;

        HttpClient _client;

        #region Properties

        public string ActivationCode
        {
            get
            {
                return _activationCode;
            }
            set
            {
                SetProperty(ref _activationCode, value, nameof(ActivationCode));
                // Entering "ab" disables activation and shows the hint. Entering "abc" clears the
                // hint and enables activation unless a request is already running.
                if (value.Length < 3)
                {
                    CanActivate = false;
                    ActivationCodeCheck = "minimum 3 characters required";
                }
                else
                {
                    // Without this check, typing while a request is in flight would re-enable
                    // activation and allow a second concurrent request.
                    if (!IsBusy)
                    {
                        CanActivate = true;
                    }
                    ActivationCodeCheck = string.Empty;
                }
            }
        }
        public string ActivationCodeCheck
        {
            get
            {
                return _activationCodeCheck;
            }
            set
            {
                SetProperty(ref _activationCodeCheck, value, nameof(ActivationCodeCheck));
            }
        }
        public bool CanActivate
        {
            get
            {
                return _canActivate;
            }
            set
            {
                SetProperty(ref _canActivate, value, nameof(CanActivate));
            }
        }
        /// <summary>
        /// These are nullable so a missing location is serialized as null rather than as
        /// coordinates of zero.
        /// </summary>
        public double? Lat { set; get; }
        public double? Lon { set; get; }
        public string DeviceOs { set; get; }
        public string DeviceId { set; get; }

        #endregion Properties

        public Command HelpCommand { get; }
        public Command ActivateCommand { get; }

        public ActivateViewModel()
        {
            HelpCommand = new Xamarin.Forms.Command(() =>
            {
                if (AlertUser != null)
                {
                    AlertUser("What is Activation Code ?", "Ascent Mobile App is part of an enterprise HRMS suite offering multiple self help options like applying leaves, reporting expenses, regularizing attendance and much more.\n\nThanks for installing Ascent. However, before this app can be put to use, it needs to be associated with a backend system of your organization. For this purpose, an activation process is required.\n\nIf you do not know your Activation Code, please ask HR in your company to provide you with one.", "Got it");
                }
            });

            ActivateCommand = new Xamarin.Forms.Command(() =>
            {
                ActivateThisCopy();
            });

            _client = new HttpClient();
            // The relative path posted later resolves against this base address. With a base
            // ending in "/api/", the request goes to ".../api/validation/ActivateClient". Without
            // the trailing slash, the last segment would be replaced.
            _client.BaseAddress = new Uri(Environment.GetEnvironmentVariable("ASCENT_ACTIVATION_URI") ?? @"https://activation.hrms-backend.example/api/");
            // Every request from this client carries this bearer header and asks for a JSON
            // response.
            _client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", "ABCDEFGHIJKLMNOPQRSTUVWXYZ");
            _client.DefaultRequestHeaders.Accept.Clear();
            _client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        }
        ~ActivateViewModel()
        {
            if (_client != null)
            {
                _client.Dispose();
                _client = null;
            }
        }
        private async void ActivateThisCopy()
        {
            System.Console.WriteLine("Now activating this copy");

            // Both flags are set before the first await, so the length rule in ActivationCode
            // cannot re-enable activation during the request.
            CanActivate = false;
            IsBusy = true;
            bool activated = false;
            CompletedEventArgs completionData = null;

            if (GetDeviceDetails != null)
                GetDeviceDetails();
            if (GetGeoLocation != null)
                GetGeoLocation();

            // Only the code, device and location fields are filled. EmpNo and Email are sent as
            // null and DateOfBirth as a fixed date. RequestID, ReceivedOn and the validation
            // fields keep their defaults.
            ActivationRequest req = new ActivationRequest() { ActivationCode = _activationCode, EmpNo = null, DateOfBirth = new DateTime(1900, 1, 1), Email = null, DeviceID = DeviceId, DeviceOS = DeviceOs, Latitude = Lat, Longitude = Lon };
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(req);

            HttpContent payload = new StringContent(json, Encoding.UTF8, "application/json");
            HttpResponseMessage response = null;
            // Any exception from the post, such as having no network, becomes a failure message.
            // Because response then stays null, the status handling below is skipped.
            try
            {
                response = await _client.PostAsync(@"validation/ActivateClient", payload);
            }
            catch
            {
                completionData = new CompletedEventArgs() { Success = false, Message = "We could not reach servers. Please ensure you have working internet connection." };
            }

            if (response != null)
            {
                if (response.IsSuccessStatusCode)
                {
                    string responseData = response.Content.ReadAsStringAsync().Result;
                    ActivationResponse data = Newtonsoft.Json.JsonConvert.DeserializeObject<ActivationResponse>(responseData);
                    // Only the status "SUC" counts as activated. Any other status passes the
                    // server's invalidation reason on to the user.
                    if (data.Status == @"SUC")
                    {
                        // The property is saved explicitly so the backend address survives an app
                        // restart.
                        Application.Current.Properties["BackendUri"] = data.MobileUrl;
                        await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                        completionData = new CompletedEventArgs() { Success = true };
                        activated = true;
                    }
                    else
                    {
                        completionData = new CompletedEventArgs() { Success = false, Message = data.InvalidationReason };
                    }
                }
                else
                {
                    // A non-success HTTP status is reported as a failure like the other paths.
                    activated = false;
                    completionData = new CompletedEventArgs() { Success = false, Message = "Activation failed: the server answered " + (int)response.StatusCode + " " + response.ReasonPhrase + "." };
                }
            }
            // Both branches clear IsBusy. Only the failure branch turns CanActivate back on so the
            // user can retry; after success, activation stays disabled.
            if (activated)
            {
                IsBusy = false;
                if (ActivationCompleted != null)
                {
                    ActivationCompleted(completionData);
                }
            }
            else
            {
                IsBusy = false;
                CanActivate = true;
                if (ActivationCompleted != null)
                {
                    ActivationCompleted(completionData);
                }
            }
        }
    }
    /// <summary>
    /// This is serialized as the POST body, so the property names become the JSON field names the
    /// server sees.
    /// </summary>
    class ActivationRequest
    {
        public Int32 RequestID { set; get; }
        public string ActivationCode { set; get; }
        public string EmpNo { set; get; }
        public string Email { set; get; }
        public DateTime? DateOfBirth { set; get; }
        public string DeviceID { set; get; }
        public string DeviceOS { set; get; }
        public double? Latitude { set; get; }
        public double? Longitude { set; get; }
        public DateTime ReceivedOn { set; get; }
        public string ValidationStatus { set; get; }
        public byte? InvalidationReasonID { set; get; }
        public ActivationRequest() { }
    }

    /// <summary>
    /// It is filled from the response body. ActivateThisCopy reads only Status, MobileUrl and
    /// InvalidationReason.
    /// </summary>
    class ActivationResponse
    {
        public string Status { set; get; }
        public string MobileUrl { set; get; }
        public string InvalidationReason { set; get; }
        public int StatusCode { set; get; }
        public ActivationResponse() { }
    }
}
