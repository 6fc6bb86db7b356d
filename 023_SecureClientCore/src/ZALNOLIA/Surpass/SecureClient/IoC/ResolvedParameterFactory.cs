using Autofac;
using Autofac.Core;

namespace ZALNOLIA.Surpass.SecureClient.IoC
{
    /// <summary>
    /// Makes the parameter that hands a constructor the named registration of a service. The
    /// constructor parameter is found by its type, T; the parameter name says which argument is meant
    /// (the registrations give names that often differ from the constructors' own).
    /// </summary>
    public static class ResolvedParameterFactory
    {
        public static Parameter Create<T>(string parameterName, string serviceName)
        {
            return new ResolvedParameter(
                (parameter, context) => parameter.ParameterType == typeof(T),
                (parameter, context) => context.ResolveNamed<T>(serviceName));
        }
    }
}
