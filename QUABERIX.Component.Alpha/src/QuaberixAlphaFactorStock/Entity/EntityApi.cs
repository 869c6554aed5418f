/*
 * Defines the JSON contracts for the strategy-model, factor and stock-pool endpoints using
 * Newtonsoft.Json. Opt-in serialization means only members tagged with JsonProperty are written or
 * read, under snake_case names. ApiInfoAttribute annotates classes with a verb string for each
 * operation and marks list properties with InitiJson. ApiSecu is the exception to the tagging
 * rule: it has no tagged members, and ApiSecuConverter turns it into a single "code.market" string
 * in both directions.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    /// <summary>
    /// api接口请求次相关配置属性
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
    public class ApiInfoAttribute : Attribute
    {
        /// <summary>
        /// The backing fields are internal, so code in this assembly can read the settings directly
        /// as well as through the public properties.
        /// </summary>
        internal bool _InitiJson;
        public bool InitiJson { get => _InitiJson; set => _InitiJson = value; }
        internal string _Add;
        public string Add { get => _Add; set => _Add = value; }
        internal string _Delete;
        public string Delete { get => _Delete; set => _Delete = value; }
        internal string _Update;
        public string Update { get => _Update; set => _Update = value; }
        internal string _Query;
        public string Query { get => _Query; set => _Query = value; }
    }

    /// <summary>
    /// Opt-in base class: a derived class serializes only the members that carry JsonProperty.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ApiModelBase
    {
        public ApiModelBase()
        {
        }
    }

    /// <summary>
    /// 策略信息读写
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [ApiInfo(Add = "post", Delete = "delete", Update = "put", Query = "get")]
    public class ApiStrategyModel : ApiModelBase
    {
        [JsonProperty(PropertyName = "model_name", Required = Required.Default)]
        public string ModelName { get; set; }
        [JsonProperty(PropertyName = "model_id", Required = Required.Default)]
        public string ModelId { get; set; }
        [JsonProperty(PropertyName = "memo", Required = Required.Default)]
        public string ModelDesc { get; set; }
        /// <summary>
        /// Serialized as factor_list. The constructor sets it to an empty list, so a new model
        /// writes [] rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "factor_list", Required = Required.Default)]
        [ApiInfo(InitiJson = true)]
        public List<ApiFactor> FactorSource { get; set; }

        public ApiStrategyModel()
        {
            FactorSource = new List<ApiFactor>();
        }

    }

    /// <summary>
    /// 策略信息列表
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ApiStrategyModelList<T>
    {
        /// <summary>
        /// Generic wrapper whose T is the payload found under the model_list key.
        /// </summary>
        [JsonProperty(PropertyName = "model_list", Required = Required.Default)]
        public T ModelList { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class ApiFactor
    {
        /// <summary>
        /// Mixes properties and public fields; under opt-in both kinds are serialized because every
        /// one is tagged.
        /// </summary>
        [JsonProperty(PropertyName = "factor_id", Required = Required.Default)]
        public string FactorId { get; set; }
        [JsonProperty(PropertyName = "company_id", Required = Required.Default)]
        public string CompanyID { get; set; }
        [JsonProperty(PropertyName = "factor_name", Required = Required.Default)]
        public string FactorName { get; set; }
        [JsonProperty(PropertyName = "factor_chi_name", Required = Required.Default)]
        public string FactorChiName;
        [JsonProperty(PropertyName = "factor_oper", Required = Required.Default)]
        public int FactorOper;
        /// <summary>
        /// Nullable, so a missing or null bound stays null instead of becoming 0.
        /// </summary>
        [JsonProperty(PropertyName = "factor_min_value", Required = Required.Default)]
        public float? FactorMinValue;
        [JsonProperty(PropertyName = "factor_max_value", Required = Required.Default)]
        public float? FactorMaxValue;
        [JsonProperty(PropertyName = "factor_scale", Required = Required.Default)]
        public float FactorScale;
        [JsonProperty(PropertyName = "data_belong", Required = Required.Default)]
        public string DataBelong;
        [JsonProperty(PropertyName = "factor_unit", Required = Required.Default)]
        public string FactorUnit;
        [JsonProperty(PropertyName = "factor_weight", Required = Required.Default)]
        public float FactorWeight;
        [JsonProperty(PropertyName = "factor_order", Required = Required.Default)]
        public int FactorOrder;
        [JsonProperty(PropertyName = "factor_status", Required = Required.Default)]
        public int FactorStatus;

    }

    /// <summary>
    /// 股票池信息读写
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [ApiInfo(Add = "post", Delete = "delete", Update = "put", Query = "get")]
    public class ApiStockPool : ApiModelBase
    {
        /// <summary>
        /// Aleph模型编号
        /// </summary>
        [JsonProperty(PropertyName = "pool_id", Required = Required.Default)]
        public string Id { get; set; }
        /// <summary>
        /// Aleph模型名称
        /// </summary>
        [JsonProperty(PropertyName = "pool_name", Required = Required.Default)]
        public string Name { get; set; }
        /// <summary>
        /// Aleph模型描述
        /// </summary>
        [JsonProperty(PropertyName = "memo", Required = Required.Default)]
        public string Desc { get; set; }
        /// <summary>
        /// Each ApiSecu element is written as one "code.market" string by ApiSecuConverter.
        /// Defaults to an empty list.
        /// </summary>
        [JsonProperty(PropertyName = "secu_list", Required = Required.Default)]
        [ApiInfo(InitiJson = true)]
        public List<ApiSecu> Underlying { get; set; } = new List<ApiSecu>();
    }

    /// <summary>
    ///股票池信息列表
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ApiStockPoolList<T>
    {
        /// <summary>
        /// The property is named ModelList but maps to the pool_list key.
        /// </summary>
        [JsonProperty(PropertyName = "pool_list", Required = Required.Default)]
        public T ModelList { get; set; }
    }

    /// <summary>
    ///因子详情信息读写
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [ApiInfo(Add = "post", Delete = "delete", Update = "put", Query = "get")]
    public class ApiFactorList : ApiModelBase
    {
        /// <summary>
        /// 所属模型ID
        /// </summary>
        [JsonProperty(PropertyName = "model_id", Required = Required.Default)]
        public string ModelId { get; set; }
    }
    /// <summary>
    /// 证券对象
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [JsonConverter(typeof(ApiSecuConverter))]
    public class ApiSecu
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 市场代码
        /// </summary>
        public string MarketCode { get; set; }
    }

    /// <summary>
    /// Named on ApiSecu through its JsonConverter attribute, so it handles every ApiSecu value
    /// wherever one is serialized.
    /// </summary>
    public class ApiSecuConverter : JsonConverter
    {

        /// <summary>
        /// Matches the exact ApiSecu type only.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(ApiSecu))
            {
                return true;
            }

            return false;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            ApiSecu item = value as ApiSecu;
            if (item == null)
            {
                writer.WriteNull();
            }
            // Joins code and market with a dot; for example, StockCode "ABC" and MarketCode "XY"
            // become "ABC.XY".
            string val = string.Format("{0}.{1}", item.StockCode, item.MarketCode);
            writer.WriteValue(val);
        }

        /// <summary>
        /// Only string tokens are parsed. Any other token, or a string without a dot, yields null.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.String)
            {
                var item = new ApiSecu();
                string val = reader.Value.ToString();
                // Splits at the first dot, so "A.B.C" gives StockCode "A" and MarketCode "B.C",
                // and a leading dot gives an empty StockCode.
                int index = val.IndexOf('.');
                if (index > -1)
                {
                    item.StockCode = val.Substring(0, index);
                    item.MarketCode = val.Substring(index + 1, val.Length - index - 1);
                    return item;
                }

            }
            return null;
        }

    }
}
