// Runs the stand-in activation service on 127.0.0.1 (port from the first argument, else 5080)
// until it is stopped; the app reaches it through ASCENT_ACTIVATION_URI.
using System;
using System.IO;
using System.Threading;

namespace Ascent.ActivationServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using (ActivationService service = new ActivationService(port, Path.Combine(AppContext.BaseDirectory, "codes.txt"), Console.Out))
            {
                service.Start();
                Console.WriteLine($"Activation service on {service.BaseUri}; set ASCENT_ACTIVATION_URI={service.BaseUri}");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
