/*
 * Wraps Newtonsoft.Json for the SDK: writing uses the default settings, while reading adds
 * converters for the algorithm response and criteria types.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Surpass.ExternalAdaptive.ApiSdk.Helpers.JsonHelper.JsonConverters;
using System.Collections.Generic;

namespace Surpass.ExternalAdaptive.ApiSdk.Helpers.JsonHelper
{
    public static class JsonHelper
    {
        public static string SerializeObjectToJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static TResult DeserializeObjectFromJson<TResult>(string json)
        {
            // A new settings object is built on each call; the converters are needed because
            // targets such as the abstract BaseAlgorithmResponseResource cannot be created
            // directly.
            return JsonConvert.DeserializeObject<TResult>(json, new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver(),
                Formatting = Formatting.Indented,
                Converters = new List<JsonConverter>
                {
                    new BaseAlgorithmResponseResourceJsonConverter(),
                    new AlgorithmCriteriaResourceJsonConverter()
                }
            });
        }
    }
}
