// Stand-in for the central update web service: runs UpdateServiceHost with the URL, packages folder
// and token from the configuration until Enter is pressed or the process is stopped.
using System;
using System.Configuration;
using System.IO;
using System.Threading;

namespace UpdateService
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string url = ConfigurationManager.AppSettings["url"];
            string packagesFolder = ConfigurationManager.AppSettings["packagesFolder"];
            string token = ConfigurationManager.AppSettings["token"];

            if (!Path.IsPathRooted(packagesFolder))
            {
                packagesFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, packagesFolder);
            }

            using (var host = new UpdateServiceHost(url, packagesFolder, token))
            {
                host.Start();
                Console.WriteLine("Update service listening on {0}, packages from {1}", url, packagesFolder);
                if (Console.IsInputRedirected)
                {
                    Thread.Sleep(Timeout.Infinite);
                }

                Console.ReadLine();
            }

            return 0;
        }
    }
}
