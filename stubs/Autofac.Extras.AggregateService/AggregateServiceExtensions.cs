// A stand-in for Autofac.Extras.AggregateService (not served), written from the secure client's caller:
// ContainerBuilder.RegisterAggregateService<T>() registers an interface whose members each hand back
// a service from the container. The proxy is made by Castle.Core's DynamicProxy; each property getter
// (or method) resolves its return type from Autofac, method arguments become typed parameters.
using System;
using System.Linq;
using Autofac.Core;
using Castle.DynamicProxy;

namespace Autofac.Extras.AggregateService
{
    public static class AggregateServiceExtensions
    {
        private static readonly ProxyGenerator Generator = new ProxyGenerator();

        public static void RegisterAggregateService<TInterface>(this ContainerBuilder builder)
            where TInterface : class
        {
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }

            if (!typeof(TInterface).IsInterface)
            {
                throw new ArgumentException(typeof(TInterface).FullName + " is not an interface.");
            }

            builder.Register(c => (TInterface)Generator.CreateInterfaceProxyWithoutTarget(
                    typeof(TInterface), new ResolvingInterceptor(c.Resolve<IComponentContext>())))
                .As<TInterface>()
                .InstancePerDependency();
        }

        private sealed class ResolvingInterceptor : IInterceptor
        {
            private readonly IComponentContext _context;

            public ResolvingInterceptor(IComponentContext context)
            {
                _context = context;
            }

            public void Intercept(IInvocation invocation)
            {
                Type returnType = invocation.Method.ReturnType;
                if (returnType == typeof(void))
                {
                    throw new InvalidOperationException(
                        "Aggregate service member " + invocation.Method.Name + " returns nothing to resolve.");
                }

                Parameter[] parameters = invocation.Arguments
                    .Select((value, index) => (Parameter)new TypedParameter(invocation.Method.GetParameters()[index].ParameterType, value))
                    .ToArray();

                invocation.ReturnValue = _context.ResolveService(new TypedService(returnType), parameters);
            }
        }
    }
}
