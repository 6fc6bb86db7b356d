using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// A stand-in for one of the core's large interfaces (IData, ILocalExam) that answers only the members a test
    /// gives it (by member name: methods, property getters as "get_Name"); any other call fails the test.
    /// </summary>
    internal sealed class InterfaceFake<T> : RealProxy where T : class
    {
        private readonly Dictionary<string, Func<object[], object>> _members = new Dictionary<string, Func<object[], object>>();

        public InterfaceFake() : base(typeof(T))
        {
        }

        public List<string> Calls { get; } = new List<string>();

        /// <summary>The answer to members no On() names (by default the call fails).</summary>
        public Func<string, object[], object> Otherwise { get; set; }

        public InterfaceFake<T> On(string member, Func<object[], object> answer)
        {
            _members[member] = answer;
            return this;
        }

        public T Object => (T)GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            Calls.Add(call.MethodName);
            Func<object[], object> answer;
            if (!_members.TryGetValue(call.MethodName, out answer) && Otherwise != null)
            {
                answer = args => Otherwise(call.MethodName, args);
            }

            if (answer == null)
            {
                return new ReturnMessage(new NotSupportedException(typeof(T).Name + "." + call.MethodName + " was not expected"), call);
            }

            try
            {
                return new ReturnMessage(answer(call.Args), null, 0, call.LogicalCallContext, call);
            }
            catch (Exception exception)
            {
                return new ReturnMessage(exception, call);
            }
        }
    }

    /// <summary>
    /// A logger that keeps what it is given (method name and arguments) and writes nothing.
    /// </summary>
    internal static class NullLoggerFactory
    {
        public static SecureClient.Common.ILogger Create(List<string> entries = null)
        {
            var fake = new InterfaceFake<SecureClient.Common.ILogger>
            {
                Otherwise = (member, args) =>
                {
                    entries?.Add(member + ": " + string.Join(" | ", args));
                    return true;
                }
            };
            return fake.Object;
        }
    }
}
