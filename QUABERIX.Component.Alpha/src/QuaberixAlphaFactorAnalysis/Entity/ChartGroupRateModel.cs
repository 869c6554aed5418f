/*
 * Defines the JSON payloads for group, long-short, combined-metric, exposure and return charts,
 * each container model pairing user_id with batch_id and holding its rows in a list or dictionary
 * that starts empty. Every batch_id key in these models binds to a property named BacktestId. Rows
 * bind by JSON key, not C# name: IndusExposureItem.StyleFactor takes industry_name, and the
 * IndusExposureInfos list of SimpleStyleRateModel holds StyleRateItem rows. No property here
 * carries a rounding converter, so floats keep full float precision.
 */
using QUABERIX.Component.Alpha.Common;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity
{
    /// <summary>
    /// The summary object nests two SerializableDictionary levels, an int key over an inner
    /// string-to-float map; its batch_id lands in BacktestId, while ChartFactorModel and
    /// ChartOverModel bind the same key to BatchId.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ChartGroupRateModel
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        [JsonProperty(PropertyName = "user_id", Required = Required.Default)]
        public string UserId { get; set; }
        /// <summary>
        /// 批次ID
        /// </summary>
        [JsonProperty(PropertyName = "batch_id", Required = Required.Default)]
        public string BacktestId { get; set; }
        /// <summary>
        /// 分组平均收益率
        /// </summary>
        [JsonProperty(PropertyName = "summary", Required = Required.Default)]
        public SerializableDictionary<int, SerializableDictionary<string, float>> RatesGroups { get; set; }
         = new SerializableDictionary<int, SerializableDictionary<string, float>>();
    }
    /// <summary>
    /// 月度收益率数据
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class RateModel
    {
        /// <summary>
        /// 日期
        /// </summary>
        [JsonProperty(PropertyName = "datetime", Required = Required.Default)]
        public string DateTime { get; set; }
        /// <summary>
        /// 年化收益率
        /// </summary>
        [JsonProperty(PropertyName = "total_return", Required = Required.Default)]
        public float Value { get; set; }
    }
    /// <summary>
    /// 多空组合收益
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SimpleLongShortModel
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        [JsonProperty(PropertyName = "user_id", Required = Required.Default)]
        public string UserId { get; set; }
        /// <summary>
        /// 批次ID
        /// </summary>
        [JsonProperty(PropertyName = "batch_id", Required = Required.Default)]
        public string BacktestId { get; set; }
        /// <summary>
        /// 多空组合收益
        /// </summary>
        [JsonProperty(PropertyName = "summary", Required = Required.Default)]
        public Dictionary<string,float> SumLongShorts { get; set; }
         = new Dictionary<string,float>();
    }
    /// <summary>
    /// 多空组合收益
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SimpleRateModel
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        [JsonProperty(PropertyName = "user_id", Required = Required.Default)]
        public string UserId { get; set; }
        /// <summary>
        /// 批次ID
        /// </summary>
        [JsonProperty(PropertyName = "batch_id", Required = Required.Default)]
        public string BacktestId { get; set; }
        /// <summary>
        /// 月度多空组合收益
        /// </summary>
        [JsonProperty(PropertyName = "monthly_info", Required = Required.Default)]
        public Dictionary<string, float> Minfos { get; set; }
         = new Dictionary<string, float>();
        /// <summary>
        /// 日度多空组合收益
        /// </summary>
        [JsonProperty(PropertyName = "daily_info", Required = Required.Default)]
        public Dictionary<string, float> Dinfos { get; set; }
         = new Dictionary<string, float>();
    }
    /// <summary>
    /// 多空组合收益
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SimpleRateCombineModel
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        [JsonProperty(PropertyName = "user_id", Required = Required.Default)]
        public string UserId { get; set; }
        /// <summary>
        /// 批次ID
        /// </summary>
        [JsonProperty(PropertyName = "batch_id", Required = Required.Default)]
        public string BacktestId { get; set; }
        /// <summary>
        /// 收益数据列表
        /// </summary>
        [JsonProperty(PropertyName = "data_info", Required = Required.Default)]
        public List<SimpleRateCombineItem> RateItems { get; set; } = new List<SimpleRateCombineItem>();
    }
    /// <summary>
    /// 多空组合收益
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SimpleRateCombineItem
    {
        /// <summary>
        /// 日期
        /// </summary>
        [JsonProperty(PropertyName = "datetime", Required = Required.Default)]
        public string DateTime { get; set; }
        /// <summary>
        /// 多空组合收益
        /// </summary>
        [JsonProperty(PropertyName = "annual_return", Required = Required.Default)]
        public float AnnualReturn { get; set; }
        /// <summary>
        /// 收益风险比
        /// </summary>
        [JsonProperty(PropertyName = "risk_benefit_ratio", Required = Required.Default)]
        public float BenefitRatio { get; set; }
        /// <summary>
        /// 年化波动率
        /// </summary>
        [JsonProperty(PropertyName = "annual_volatility", Required = Required.Default)]
        public float AnnualVolatility { get; set; }
        /// <summary>
        /// IR
        /// </summary>
        [JsonProperty(PropertyName = "ir", Required = Required.Default)]
        public float IR { get; set; }
        /// <summary>
        /// T值
        /// </summary>
        [JsonProperty(PropertyName = "t_value_mean", Required = Required.Default)]
        public float TValueMean { get; set; }
        /// <summary>
        /// 显著性比率
        /// </summary>
        [JsonProperty(PropertyName = "significant_ratio", Required = Required.Default)]
        public float SignificantRatio { get; set; }
    }
    /// <summary>
    /// 风格暴露
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SimpleStyleExposureModel
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        [JsonProperty(PropertyName = "user_id", Required = Required.Default)]
        public string UserId { get; set; }
        /// <summary>
        /// 批次ID
        /// </summary>
        [JsonProperty(PropertyName = "batch_id", Required = Required.Default)]
        public string BacktestId { get; set; }
        /// <summary>
        /// 暴露数据列表
        /// </summary>
        [JsonProperty(PropertyName = "exposure_info", Required = Required.Default)]
        public List<StyleExposureItem> StyleExposureInfos { get; set; } = new List<StyleExposureItem>();
    }
    /// <summary>
    /// 风格暴露
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class StyleExposureItem
    {
        /// <summary>
        /// 年度
        /// </summary>
        [JsonProperty(PropertyName = "year", Required = Required.Default)]
        public string Year { get; set; }
        /// <summary>
        /// 风格
        /// </summary>
        [JsonProperty(PropertyName = "style_factor", Required = Required.Default)]
        public string StyleFactor { get; set; }
        /// <summary>
        /// 暴露值
        /// </summary>
        [JsonProperty(PropertyName = "exposure_value", Required = Required.Default)]
        public float ExposureValue { get; set; }
    }
    /// <summary>
    /// 行业暴露
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SimpleIndusExposureModel
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        [JsonProperty(PropertyName = "user_id", Required = Required.Default)]
        public string UserId { get; set; }
        /// <summary>
        /// 批次ID
        /// </summary>
        [JsonProperty(PropertyName = "batch_id", Required = Required.Default)]
        public string BacktestId { get; set; }
        /// <summary>
        /// 暴露数据列表
        /// </summary>
        [JsonProperty(PropertyName = "exposure_info", Required = Required.Default)]
        public List<IndusExposureItem> IndusExposureInfos { get; set; } = new List<IndusExposureItem>();
    }
    /// <summary>
    /// 行业暴露
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class IndusExposureItem
    {
        /// <summary>
        /// 年度
        /// </summary>
        [JsonProperty(PropertyName = "year", Required = Required.Default)]
        public string Year { get; set; }
        /// <summary>
        /// 行业
        /// </summary>
        [JsonProperty(PropertyName = "industry_name", Required = Required.Default)]
        public string StyleFactor { get; set; }
        /// <summary>
        /// 暴露值
        /// </summary>
        [JsonProperty(PropertyName = "exposure_value", Required = Required.Default)]
        public float ExposureValue { get; set; }
    }
    /// <summary>
    /// 风格收益
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SimpleStyleRateModel
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        [JsonProperty(PropertyName = "user_id", Required = Required.Default)]
        public string UserId { get; set; }
        /// <summary>
        /// 批次ID
        /// </summary>
        [JsonProperty(PropertyName = "batch_id", Required = Required.Default)]
        public string BacktestId { get; set; }
        /// <summary>
        /// 收益数据列表
        /// </summary>
        [JsonProperty(PropertyName = "return_info", Required = Required.Default)]
        public List<StyleRateItem> IndusExposureInfos { get; set; } = new List<StyleRateItem>();
    }
    /// <summary>
    /// 风格收益
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class StyleRateItem
    {
        /// <summary>
        /// 年度
        /// </summary>
        [JsonProperty(PropertyName = "year", Required = Required.Default)]
        public string Year { get; set; }
        /// <summary>
        /// 风格
        /// </summary>
        [JsonProperty(PropertyName = "style_factor", Required = Required.Default)]
        public string StyleFactor { get; set; }
        /// <summary>
        /// 年化收益率
        /// </summary>
        [JsonProperty(PropertyName = "total_return", Required = Required.Default)]
        public float RateValue { get; set; }
    }
    /// <summary>
    /// 行业收益
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SimpleIndusRateModel
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        [JsonProperty(PropertyName = "user_id", Required = Required.Default)]
        public string UserId { get; set; }
        /// <summary>
        /// 批次ID
        /// </summary>
        [JsonProperty(PropertyName = "batch_id", Required = Required.Default)]
        public string BacktestId { get; set; }
        /// <summary>
        /// 收益数据列表
        /// </summary>
        [JsonProperty(PropertyName = "return_info", Required = Required.Default)]
        public List<IndusRateItem> IndusExposureInfos { get; set; } = new List<IndusRateItem>();
    }
    /// <summary>
    /// 行业收益
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class IndusRateItem
    {
        /// <summary>
        /// 年度
        /// </summary>
        [JsonProperty(PropertyName = "year", Required = Required.Default)]
        public string Year { get; set; }
        /// <summary>
        /// 行业
        /// </summary>
        [JsonProperty(PropertyName = "industry_name", Required = Required.Default)]
        public string IndusFactor { get; set; }
        /// <summary>
        /// 年化收益率
        /// </summary>
        [JsonProperty(PropertyName = "total_return", Required = Required.Default)]
        public float RateValue { get; set; }
    }
}
