/*
 * Drives the activation page through its own controls against a fresh ActivationService for each
 * test, on a port found free. Open points the app at an address through ASCENT_ACTIVATION_URI,
 * starts it through the inherited Start, and finds the code entry and the Activate button. Each
 * request the service gets is logged as one line, and LastRequest parses the JSON at the end of
 * the newest line. The inherited alerts collection holds the alerts shown. Dispose clears the
 * variable and stops the service before the base cleanup.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Ascent.ActivationServer;
using Ascent.Ui.Mobile.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using AlertArguments = Xamarin.Forms.Internals.AlertArguments;
using Xunit;

namespace Ascent.Ui.Mobile.Tests
{
    /// <summary>
    /// ActivatePage as the app opens it, against the stand-in activation service on a free
    /// loopback port.
    /// </summary>
    public class ActivationTests : PhoneTest
    {
        /// <summary>
        /// Written by the service's listener task and read by the test thread, hence the
        /// synchronized wrapper passed to the service.
        /// </summary>
        readonly StringWriter serverLog = new StringWriter();
        readonly ActivationService service;
        App app;
        Entry codeEntry;
        Button activateButton;

        public ActivationTests()
        {
            // The tests rely on ASCENT01 being listed in this codes file and on NOPE99 and NOPE98
            // not being listed.
            service = new ActivationService(FreePort(), Path.Combine(AppContext.BaseDirectory, "codes.txt"), TextWriter.Synchronized(serverLog));
            service.Start();
        }

        void Open(string activationUri)
        {
            // Set before Start so that the app being started uses this address.
            Environment.SetEnvironmentVariable("ASCENT_ACTIVATION_URI", activationUri);
            app = Start();
            codeEntry = app.MainPage.FindByName<Entry>("activationCodeEntry");
            activateButton = Find<Button>(app.MainPage, button => button.Text == "Activate");
        }

        static int FreePort()
        {
            // Port 0 lets the system pick an unused port; stopping the listener frees it for the
            // caller.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The JSON of the last request that the service received.
        /// </summary>
        JsonElement LastRequest()
        {
            // A line reads as method, path, body, for example POST /api/validation/ActivateClient
            // {"ActivationCode":"ASCENT01",...}; the body starts at the first brace.
            string line = serverLog.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Last();
            return JsonDocument.Parse(line.Substring(line.IndexOf('{'))).RootElement;
        }

        void Activate(string code)
        {
            codeEntry.Text = code;
            // Runs the button's command directly with a null parameter, as a click would.
            activateButton.Command.Execute(null);
        }

        [Fact]
        public void CodeCheckNeedsThreeCharacters()
        {
            Open(service.BaseUri);
            // Two characters leave the hint showing and the button disabled.
            codeEntry.Text = "AB";
            Label hint = Find<Label>(app.MainPage, label => label.Text == "minimum 3 characters required");
            Assert.False(activateButton.IsEnabled);

            codeEntry.Text = "ABC";
            // The same label stays, with its text emptied, once the code reaches three characters.
            Assert.Equal(string.Empty, hint.Text);
            Assert.True(activateButton.IsEnabled);
        }

        [Fact]
        public void HelpExplainsTheActivationCode()
        {
            Open(service.BaseUri);
            Find<Button>(app.MainPage, button => button.Text == "What is this?").Command.Execute(null);

            // Exactly one alert must have been shown.
            AlertArguments alert = Assert.Single(alerts);
            Assert.Equal("What is Activation Code ?", alert.Title);
            Assert.Contains("ask HR in your company", alert.Message);
            Assert.Equal("Got it", alert.Cancel);
        }

        [Fact]
        public void GoodCodeStoresTheBackendAndOpensMainPage()
        {
            Open(service.BaseUri);
            Activate("ASCENT01");
            // Activation runs asynchronously, so the test waits until the main page has been
            // replaced.
            WaitFor(() => app.MainPage is MainPage);

            JsonElement request = LastRequest();
            Assert.Equal("ASCENT01", request.GetProperty("ActivationCode").GetString());
            // DeviceID joins manufacturer, model, name, platform and version with spaces; DeviceOS
            // joins only platform and version.
            Assert.Equal($"{DeviceInfo.Manufacturer} {DeviceInfo.Model} {DeviceInfo.Name} {DeviceInfo.Platform} {DeviceInfo.VersionString}", request.GetProperty("DeviceID").GetString());
            Assert.Equal($"{DeviceInfo.Platform} {DeviceInfo.VersionString}", request.GetProperty("DeviceOS").GetString());
            Assert.Empty(alerts);
            // A new start opens MainPage directly, so the activation result was stored where a new
            // App finds it.
            Assert.IsType<MainPage>(Start().MainPage);
        }

        /// <summary>
        /// An unknown code, a path that the service answers with 404, and no service listening.
        /// </summary>
        [Theory]
        [InlineData("NOPE99", "/api/", "The activation code NOPE99 is not known.")]
        [InlineData("ASCENT01", "/wrong/", "Activation failed: the server answered 404 Not Found.")]
        [InlineData("ASCENT01", null, "We could not reach servers. Please ensure you have working internet connection.")]
        public void FailureIsShownAndActivateEnabledAgain(string code, string basePath, string message)
        {
            // A null path points the app at a second free port with nothing listening. Otherwise
            // /api/ is swapped for the given path, so /wrong/ gives the request path
            // /wrong/validation/ActivateClient, which the service answers with 404.
            Open(basePath == null ? $"http://127.0.0.1:{FreePort()}/api/" : service.BaseUri.Replace("/api/", basePath));
            Activate(code);
            WaitFor(() => alerts.Count == 1);

            alerts.TryPeek(out AlertArguments alert);
            Assert.Equal("Failed", alert.Title);
            Assert.Equal(message, alert.Message);
            // The button can come back after the alert, so this waits for it instead of asserting
            // at once.
            WaitFor(() => activateButton.IsEnabled);
            Assert.IsType<ActivatePage>(app.MainPage);
        }

        [Fact]
        public void CachedFixIsSentOnlyWhileYoungerThanThreeMinutes()
        {
            Open(service.BaseUri);
            // A current fix at 3, 4 is available whenever the cached fix is not used.
            Geolocation.CurrentLocation = new Location(3, 4, DateTimeOffset.Now);

            // One minute old, so the cached 1, 2 is sent.
            Geolocation.LastKnownLocation = new Location(1, 2, DateTimeOffset.Now.AddMinutes(-1));
            Activate("NOPE99");
            WaitFor(() => alerts.Count == 1);
            Assert.Equal(1, LastRequest().GetProperty("Latitude").GetDouble());
            Assert.Equal(2, LastRequest().GetProperty("Longitude").GetDouble());

            // Five minutes old, so the current fix 3, 4 is sent instead; the second failure makes
            // the alert count 2.
            Geolocation.LastKnownLocation = new Location(1, 2, DateTimeOffset.Now.AddMinutes(-5));
            Activate("NOPE98");
            WaitFor(() => alerts.Count == 2);
            Assert.Equal(3, LastRequest().GetProperty("Latitude").GetDouble());
            Assert.Equal(4, LastRequest().GetProperty("Longitude").GetDouble());
        }

        public override void Dispose()
        {
            // Cleared so that a later test does not start against this test's address.
            Environment.SetEnvironmentVariable("ASCENT_ACTIVATION_URI", null);
            service.Dispose();
            base.Dispose();
        }
    }
}
