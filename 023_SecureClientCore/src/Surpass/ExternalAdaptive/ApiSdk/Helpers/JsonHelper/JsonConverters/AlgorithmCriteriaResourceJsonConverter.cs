/*
 * Picks the concrete class when JSON is read into an IAlgorithmCriteriaResource.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts.AlgorithmData;
using System;

namespace Surpass.ExternalAdaptive.ApiSdk.Helpers.JsonHelper.JsonConverters
{
    public class AlgorithmCriteriaResourceJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IAlgorithmCriteriaResource);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The object is loaded once and then tried as the segmented type first, because only
            // that type has Segments to test. For example, {"Segments":[...]} returns the
            // segmented criteria, and {"RandomItems":3} falls through to the flat type. The inner
            // ToObject calls target concrete classes, so this converter does not recurse.
            var algorithmCriteriaJsonToken = JObject.Load(reader);
            // CriteriaSegment
            var criteriaSegment = algorithmCriteriaJsonToken.ToObject<AlgorithmCriteriaSegmentResource>(serializer);
            if (criteriaSegment.Segments != null)
                return criteriaSegment;
            // Criteria
            return algorithmCriteriaJsonToken.ToObject<AlgorithmCriteriaResource>(serializer);
        }

        /// <summary>
        /// With CanWrite false, Json.NET skips WriteJson and serializes normally.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
