// Stands in for the LED screen controller (a device): starts the stand-in from the command line.
using System;

namespace ScreenDevice
{
    public static class Program
    {
        /// <summary>
        /// dotnet run --project stubs/ScreenDevice -- --urls http://127.0.0.1:80 [--account admin] [--password pwd]
        /// [--keyMinutes 30] [--rebootSeconds 20] [--data folder]
        /// </summary>
        public static void Main(string[] args)
        {
            DeviceOptions opt = DeviceOptions.FromArgs(args);
            using (DeviceServer server = DeviceServer.Start(opt.Url, opt))
            {
                Console.WriteLine("Screen device stand-in at {0} (account {1}), data in {2}", server.Url, opt.Account, server.DataFolder);
                server.WaitForShutdown();
            }
        }
    }
}
