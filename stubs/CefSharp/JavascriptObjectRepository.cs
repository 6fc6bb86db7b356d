// A stand-in for the CefSharp browser engine (not served): the repository of .NET objects bound to the
// page, and the small script host that lets a script call them. The stand-in runs no page script;
// a call of the form `name.method(args)` on a bound object (args as JSON values) reaches the object,
// with the method found by its JavaScript name (the .NET name with a lower-case first letter, or as is).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CefSharp
{
    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private static readonly Regex CallPattern = new Regex(
            @"^\s*(?:return\s+)?(?:await\s+)?(?:window\.)?(?<object>[A-Za-z_$][\w$]*)\.(?<method>[A-Za-z_$][\w$]*)\s*\((?<args>.*)\)\s*;?\s*$",
            RegexOptions.Singleline);

        private readonly ConcurrentDictionary<string, object> _objects = new ConcurrentDictionary<string, object>();

        public bool HasBoundObjects => !_objects.IsEmpty;

        public void Register(string name, object objectToBind, bool isAsync = false)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (objectToBind == null)
            {
                throw new ArgumentNullException(nameof(objectToBind));
            }

            if (!_objects.TryAdd(name, objectToBind))
            {
                throw new ArgumentException("Object already bound with name: " + name, nameof(name));
            }
        }

        public bool IsBound(string name)
        {
            return name != null && _objects.ContainsKey(name);
        }

        /// <summary>
        /// Runs a script against the bound objects. A script that is not a call on a bound object fails:
        /// there is no page script engine in the stand-in.
        /// </summary>
        internal JavascriptResponse Evaluate(string script)
        {
            Match match = CallPattern.Match(script ?? string.Empty);
            if (!match.Success || !_objects.TryGetValue(match.Groups["object"].Value, out object target))
            {
                return new JavascriptResponse
                {
                    Success = false,
                    Message = "No bound object answers this script; the stand-in browser runs no page script: " + script
                };
            }

            try
            {
                object result = Invoke(target, match.Groups["method"].Value, "[" + match.Groups["args"].Value + "]");
                return new JavascriptResponse { Success = true, Result = result };
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                return new JavascriptResponse { Success = false, Message = ex.InnerException.Message };
            }
            catch (Exception ex)
            {
                return new JavascriptResponse { Success = false, Message = ex.Message };
            }
        }

        private static object Invoke(object target, string jsMethodName, string jsonArguments)
        {
            JArray arguments = JArray.Parse(jsonArguments);

            MethodInfo method = target.GetType()
                .GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.DeclaringType != typeof(object))
                .Where(m => m.Name == jsMethodName || ToJavascriptName(m.Name) == jsMethodName)
                .FirstOrDefault(m => m.GetParameters().Length >= arguments.Count
                                     && m.GetParameters().Skip(arguments.Count).All(p => p.IsOptional));

            if (method == null)
            {
                throw new MissingMethodException(target.GetType().Name, jsMethodName);
            }

            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                values[i] = i < arguments.Count ? ConvertArgument(arguments[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
            }

            return method.Invoke(target, values);
        }

        private static object ConvertArgument(JToken token, Type type)
        {
            if (token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }

            if (type == typeof(object))
            {
                return ToPlainObject(token);
            }

            if (type == typeof(object[]))
            {
                return token is JArray array ? array.Select(ToPlainObject).ToArray() : new[] { ToPlainObject(token) };
            }

            return token.ToObject(type, JsonSerializer.CreateDefault());
        }

        private static object ToPlainObject(JToken token)
        {
            switch (token)
            {
                case JValue value:
                    return value.Value;
                case JArray array:
                    return array.Select(ToPlainObject).ToArray();
                default:
                    return token.ToObject<System.Collections.Generic.Dictionary<string, object>>();
            }
        }

        private static string ToJavascriptName(string name)
        {
            return string.IsNullOrEmpty(name) ? name : char.ToLowerInvariant(name[0]) + name.Substring(1);
        }
    }
}
