using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Ascent.Ui.Mobile.Host;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

// The app and Xamarin.Forms keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ascent.Ui.Mobile.Tests
{
    /// <summary>
    /// Each test runs the app on the stand-in phone with a device folder of its own, and records
    /// the alerts that the phone shows.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        protected const string BackendUri = "https://hr.example.com/mobile/";
        protected readonly string deviceDir = Directory.CreateTempSubdirectory("ascent-device-").FullName;
        protected readonly ConcurrentQueue<AlertArguments> alerts = new ConcurrentQueue<AlertArguments>();

        protected PhoneTest()
        {
            Environment.SetEnvironmentVariable("ASCENT_DEVICE_DIR", deviceDir);
            Geolocation.LastKnownLocation = null;
            Geolocation.CurrentLocation = null;
            Phone.Init();
            Phone.AnswerAlert = alert =>
            {
                alerts.Enqueue(alert);
                return false;
            };
            Phone.AnswerActionSheet = sheet => sheet.Cancel;
        }

        protected static App Start()
        {
            App app = new App();
            Phone.LoadApplication(app);
            return app;
        }

        /// <summary>
        /// Stores a value under "BackendUri" as an activation would, then starts the app anew.
        /// </summary>
        protected static App Restart(object backendUri)
        {
            App app = Start();
            app.Properties["BackendUri"] = backendUri;
            app.SavePropertiesAsync().Wait();
            return Start();
        }

        protected static T Find<T>(Element root, Func<T, bool> match) where T : Element
        {
            return root.Descendants().OfType<T>().Single(match);
        }

        protected static void WaitFor(Func<bool> condition)
        {
            Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(10)), "timed out");
        }

        public virtual void Dispose()
        {
            Environment.SetEnvironmentVariable("ASCENT_DEVICE_DIR", null);
            Directory.Delete(deviceDir, true);
        }
    }
}
