// Stand-in for the exam server: runs ExamServerHost with the URL, centres and users from the configuration
// until Enter is pressed or the process is stopped.
using System;
using System.Configuration;
using System.Linq;
using System.Threading;

namespace ExamServer
{
    internal static class Program
    {
        private const string CentreKey = "centre.";
        private const string UserKey = "user.";

        private static int Main(string[] args)
        {
            var settings = ConfigurationManager.AppSettings;
            string url = settings["url"];

            var centres = settings.AllKeys.Where(k => k.StartsWith(CentreKey, StringComparison.Ordinal)).Select(k =>
            {
                string suffix = k.Substring(CentreKey.Length);
                string[] centre = Split(settings[k]);
                var users = settings.AllKeys.Where(u => u.StartsWith(UserKey + suffix + ".", StringComparison.Ordinal)).Select(u =>
                {
                    string[] user = Split(settings[u]);
                    return new ExamServerHost.User(u.Substring(UserKey.Length + suffix.Length + 1), user[0], bool.Parse(user[1]));
                });
                return new ExamServerHost.Centre(suffix, centre[0], bool.Parse(centre[1]), users);
            }).ToList();

            using (var host = new ExamServerHost(url, centres))
            {
                host.Start();
                Console.WriteLine("Exam server listening on {0}, centres {1}", url, string.Join(", ", centres.Select(c => c.Suffix)));
                if (Console.IsInputRedirected)
                {
                    Thread.Sleep(Timeout.Infinite);
                }

                Console.ReadLine();
            }

            return 0;
        }

        // "text;flag": the flag follows the last ';', so the text may hold one.
        private static string[] Split(string value)
        {
            int last = value.LastIndexOf(';');
            return new[] { value.Substring(0, last), value.Substring(last + 1) };
        }
    }
}
