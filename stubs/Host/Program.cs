// The start on this machine: the stand-in phone loads the app and prints the page that opened.
using System;

namespace Ascent.Ui.Mobile.Host
{
    static class Program
    {
        static void Main()
        {
            Phone.Init();
            App app = new App();
            Phone.LoadApplication(app);
            Console.WriteLine($"Opened: {app.MainPage.Title} ({app.MainPage.GetType().FullName})");
        }
    }
}
