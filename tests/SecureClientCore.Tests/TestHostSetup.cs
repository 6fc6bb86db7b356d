namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace SecureClientCore.Tests
{
    /// <summary>
    /// Before any test: keeps the program's settings readable in the test host (see TestHostConfiguration),
    /// whichever test builds the first SOAP proxy.
    /// </summary>
    internal static class TestHostSetup
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void KeepAppConfig()
        {
            SecureClient.Tests.TestHostConfiguration.KeepAppConfig();
        }
    }
}
