// Stand-in for the phone that runs the app: what Xamarin.Forms' Android platform and MainActivity
// do for it, without a screen. Shown pages print their alerts and action sheets, which are
// answered by AnswerAlert and AnswerActionSheet (the cancel button unless a caller says otherwise).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

[assembly: Dependency(typeof(Ascent.Ui.Mobile.Host.SystemResourcesProvider))]
[assembly: Dependency(typeof(Ascent.Ui.Mobile.Host.PropertiesStore))]

namespace Ascent.Ui.Mobile.Host
{
    public static class Phone
    {
        static readonly object subscriber = new object();
        static bool initialized;

        public static Func<AlertArguments, bool> AnswerAlert { get; set; } = alert => false;

        public static Func<ActionSheetArguments, string> AnswerActionSheet { get; set; } = sheet => sheet.Cancel;

        public static void Init()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            Device.PlatformServices = new PlatformServices();
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"[Alert] {alert.Title}: {alert.Message} [{alert.Accept}|{alert.Cancel}]");
                alert.SetResult(AnswerAlert(alert));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, sheet) =>
            {
                Console.WriteLine($"[Action sheet] {sheet.Title}: {string.Join("|", sheet.Buttons)} [{sheet.Destruction}|{sheet.Cancel}]");
                sheet.SetResult(AnswerActionSheet(sheet));
            });
        }

        /// <summary>
        /// Shows the application's page, and each page that later takes its place or is pushed
        /// over it as a modal page.
        /// </summary>
        public static void LoadApplication(Application application)
        {
            Show(application.MainPage);
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Show(application.MainPage);
                }
            };
            application.ModalPushed += (sender, e) => Show(e.Modal);
        }

        static void Show(Page page)
        {
            Console.WriteLine($"[Page] {page.Title} ({page.GetType().Name})");
            page.IsPlatformEnabled = true;
        }
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Keeps Application.Properties in a file of the app's data folder, so they outlive a restart.
    /// </summary>
    class PropertiesStore : IDeserializer
    {
        static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        static string StorePath => Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "properties.xml");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(StorePath))
            {
                return Task.FromResult<IDictionary<string, object>>(null);
            }
            using (FileStream stream = File.OpenRead(StorePath))
            {
                return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)serializer.ReadObject(stream));
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            using (FileStream stream = File.Create(StorePath))
            {
                serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            }
            return Task.CompletedTask;
        }
    }
}
