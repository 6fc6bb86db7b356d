/*
 * Maps every JSON read into the abstract BaseAlgorithmResponseResource to
 * PRINOFENResponseResource, whatever keys are present.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts;
using System;

namespace Surpass.ExternalAdaptive.ApiSdk.Helpers.JsonHelper.JsonConverters
{
    public class BaseAlgorithmResponseResourceJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(BaseAlgorithmResponseResource);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Json.NET cannot create an abstract type, so the whole object, such as
            // {"standarderror":0.3,"statuscode":0,"abilityestimate":1.2}, is bound to the one
            // concrete subclass.
            var baseAlgorithmResponseJsonToken = JObject.Load(reader);
            // Prinofen
            return baseAlgorithmResponseJsonToken.ToObject<PRINOFENResponseResource>(serializer);
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
