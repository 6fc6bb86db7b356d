/*
 * Declares nullable-analysis attributes as internal types in the framework's own namespace. The C#
 * compiler matches them by full name and uses them in nullable flow analysis. They hold no
 * behaviour beyond their constructor flag.
 */
namespace System.Diagnostics.CodeAnalysis 
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.ReturnValue, AllowMultiple = true)]
    internal sealed class NotNullAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class NotNullWhenAttribute : Attribute
    {
        /// <summary>
        /// Gives the method's bool result for which this parameter is known to be non-null, for
        /// example true on a TryGet out parameter.
        /// </summary>
        public NotNullWhenAttribute(bool returnValue) => ReturnValue = returnValue;
        public bool ReturnValue { get; }
    }

    [AttributeUsage(AttributeTargets.ReturnValue | AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property, Inherited = false)]
    internal sealed class MaybeNullAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, Inherited = false)]
    internal sealed class AllowNullAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    class DoesNotReturnIfAttribute : Attribute
    {
        /// <summary>
        /// When the annotated bool argument equals ParameterValue, flow analysis treats the call as
        /// not returning.
        /// </summary>
        public DoesNotReturnIfAttribute(bool parameterValue) => ParameterValue = parameterValue;
        public bool ParameterValue { get; }
    }
}
