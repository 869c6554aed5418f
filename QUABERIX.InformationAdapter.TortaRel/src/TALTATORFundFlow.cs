/*
 * Deserializes a fund-flow snapshot. FundFlowSnapshot wraps a FundFlowSnapshotModel under "data",
 * and IFundFlowSnapshotGrpConverter turns that model's "fundflow_daily_grp" array into
 * FundFlowSnapshotGrp objects. The constructors pre-create the concrete model and an empty list,
 * so these interface-typed members start out non-null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QUABERIX.Common.Models;

namespace QUABERIX.InformationAdapter.TortaRel
{
    public class FundFlowSnapshot : IFundFlowSnapshot
    {
        /// <summary>
        /// Pre-creating a concrete model gives Newtonsoft an object to populate, because it cannot
        /// instantiate the interface-typed Data property on its own.
        /// </summary>
        public FundFlowSnapshot() : base() {
            Data = new FundFlowSnapshotModel();
        }

        [JsonProperty(PropertyName = "data")]
        public IFundFlowSnapshotModel Data { get; set; }
    }

    public class IFundFlowSnapshotGrpConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            var mValue = value as List<IFundFlowSnapshotGrp>;
            serializer.Serialize(writer, mValue);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            List<IFundFlowSnapshotGrp> items = new List<IFundFlowSnapshotGrp>();
            // The whole array is loaded first. Each element is then read by key, giving one group
            // per element in array order.
            JArray jArray = serializer.Deserialize<JArray>(reader);
            
            foreach (JToken jObject in jArray) {
                IFundFlowSnapshotGrp item = new FundFlowSnapshotGrp();
                item.Date = jObject.Value<Int32>("date_diff");
                // Each element must carry these keys. A missing key makes the indexer return null,
                // and the ToObject call then throws.
                item.SuperGrp = jObject["back_flow_main"].ToObject<FundFlowInOutItem>();
                item.LargeGrp = jObject["back_flow_big"].ToObject<FundFlowInOutItem>();
                item.MediumGrp = jObject["back_flow_mid"].ToObject<FundFlowInOutItem>();
                item.LittleGrp = jObject["back_flow_mid"].ToObject<FundFlowInOutItem>();

                items.Add(item);
            }
            return items;
        }

        public override bool CanConvert(Type objectType)
        {
            // Only the exact List type matches, so other collection types are not claimed by this
            // converter.
            return objectType == typeof(List<IFundFlowSnapshotGrp>);
        }
    }

    public class FundFlowSnapshotModel : IFundFlowSnapshotModel
    {
        public FundFlowSnapshotModel() : base() {
            FundFlowSnapshotGrps = new List<IFundFlowSnapshotGrp>();
        }

        [JsonProperty(PropertyName = "prod_code")]
        public string ProdCode { get; set; }
        [JsonProperty(PropertyName = "fundflow_daily_grp")]
        [JsonConverter(typeof(IFundFlowSnapshotGrpConverter))]
        public List<IFundFlowSnapshotGrp> FundFlowSnapshotGrps { get; set; }
    }
}
