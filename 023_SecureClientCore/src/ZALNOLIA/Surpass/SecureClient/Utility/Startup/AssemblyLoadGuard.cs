using System;
using System.IO;
using System.Reflection;
using SecureClient.Common;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Set up first in Main: an assembly the runtime cannot find is looked for in the program's own
    /// folder only (never elsewhere), and every failure to load one is logged.
    /// </summary>
    public class AssemblyLoadGuard
    {
        private readonly IHelperMethods _helperMethods;
        private readonly ILogger _logger;

        public AssemblyLoadGuard(IHelperMethods helperMethods, ILogger logger)
        {
            _helperMethods = helperMethods;
            _logger = logger;
        }

        public void Init()
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            string name = new AssemblyName(args.Name).Name;
            if (name.EndsWith(".resources", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".dll");
            if (File.Exists(path))
            {
                try
                {
                    return Assembly.LoadFrom(path);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex, nameof(AssemblyLoadGuard), nameof(OnAssemblyResolve));
                    return null;
                }
            }

            _logger.LogError("Assembly not found: " + args.Name, nameof(AssemblyLoadGuard));
            return null;
        }
    }
}
