// Starts the stand-in servers (see StubServer.cs) with the settings of this program's App.config.
namespace GiftBoxStubServer
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Threading;

    class Program
    {
        static void Main(string[] args)
        {
            var settings = ConfigurationManager.AppSettings;
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var server = new StubServer(int.Parse(settings["Port"]), settings["WebBaCode"],
                Path.Combine(folder, settings["AccountsFile"]), Path.Combine(folder, settings["RangesFile"]));
            server.Start();
            Console.WriteLine("GiftBoxStubServer listening on http://127.0.0.1:" + settings["Port"] + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
