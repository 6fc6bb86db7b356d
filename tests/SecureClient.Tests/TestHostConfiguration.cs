using System.Configuration;
using System.Reflection;

namespace SecureClient.Tests
{
    /// <summary>
    /// Keeps the program's settings readable in the test host. Under Mono, System.Web's first configuration read
    /// (the SOAP proxies read the webServices section) swaps the process's configuration system for its web one;
    /// in a program (an exe) that one still reads the exe's config file, in the test host (no entry assembly)
    /// it reads none, and every later AppSettings read comes back empty. The web services section is read once
    /// here and the application's configuration system put back.
    /// </summary>
    internal static class TestHostConfiguration
    {
        private static readonly object Lock = new object();
        private static bool _kept;

        public static void KeepAppConfig()
        {
            lock (Lock)
            {
                if (_kept)
                {
                    return;
                }

                FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
                object appConfigSystem = configSystem?.GetValue(null);
                _ = System.Web.Services.Configuration.WebServicesSection.Current;
                if (configSystem != null && configSystem.GetValue(null) != appConfigSystem)
                {
                    configSystem.SetValue(null, appConfigSystem);
                }

                _kept = true;
            }
        }
    }
}
