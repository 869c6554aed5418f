/*
 * Defines the JSON payloads for the IC charts: a daily IC series with its moving average, monthly
 * IC means by year and month, an IC value histogram, an IC decay curve by holding days, and a
 * batch summary broken down by date and by industry. Every metric in ICCountModel and ICIndModel,
 * and the x value of ICDisModel and ICTimeModel, carries ApiPrecisionConverter, so it is rounded
 * to two decimals as the JSON is read; the other floats keep full float precision. Because that
 * converter only rounds Float tokens, an integer token on those properties yields null from the
 * converter.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity
{
    /// <summary>
    /// No converter here: ic_value and moving_average keep full float precision, and the date stays
    /// a string as sent.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ICLineModel
    {
        /// <summary>
        /// 当天日期
        /// </summary>
        [JsonProperty(PropertyName = "datetime", Required = Required.Default)]
        public string DateTime { get; set; }

        /// <summary>
        /// 当天IC值
        /// </summary>
        [JsonProperty(PropertyName = "ic_value", Required = Required.Default)]
        public float ICValue { get; set; }

        /// <summary>
        /// 当天IC的12个月移动平均值
        /// </summary>
        [JsonProperty(PropertyName = "moving_average", Required = Required.Default)]
        public float MovingAvg { get; set; }
    }

    /// <summary>
    /// Year and month arrive as separate ints, for example year 2020 and month 3, rather than as
    /// one date string; the monthly mean in Value is not rounded.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ICAvgModel
    {
        /// <summary>
        /// 年份
        /// </summary>
        [JsonProperty(PropertyName = "year", Required = Required.Default)]
        public int Year { get; set; }

        /// <summary>
        /// 月份
        /// </summary>
        [JsonProperty(PropertyName = "month", Required = Required.Default)]
        public int Month { get; set; }

        /// <summary>
        /// 月度IC值
        /// </summary>
        [JsonProperty(PropertyName = "ic_mean", Required = Required.Default)]
        public float Value { get; set; }
    }


    /// <summary>
    /// One histogram bar: DistributeX, the IC bucket, is rounded to two decimals on read, so 0.0349
    /// becomes 0.03; DistributeY, the count, is held as a float and is not rounded.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ICDisModel
    {
        /// <summary>
        /// IC区间
        /// </summary>
        [JsonProperty(PropertyName = "ic_value", Required = Required.Default)]
        [JsonConverter(typeof(ApiPrecisionConverter))]
        public float DistributeX { get; set; }
        /// <summary>
        /// IC次数
        /// </summary>
        [JsonProperty(PropertyName = "ic_count", Required = Required.Default)]
        public float DistributeY { get; set; }
    }


    /// <summary>
    /// One point of the decay curve: DecayX, read from return_delay_days, goes through the rounding
    /// converter, so a day count sent as an integer token such as 5 gives null from the converter
    /// rather than 5; DecayY keeps full precision.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ICTimeModel
    {
        /// <summary>
        /// 持有时间
        /// </summary>
        [JsonProperty(PropertyName = "return_delay_days", Required = Required.Default)]
        [JsonConverter(typeof(ApiPrecisionConverter))]
        public float DecayX { get; set; }
        /// <summary>
        /// ic均值
        /// </summary>
        [JsonProperty(PropertyName = "ic_mean", Required = Required.Default)]
        public float DecayY { get; set; }

    }

    /// <summary>
    /// Batch summary: date_info holds one ICCountModel row per date and industry_info one
    /// ICIndModel row per industry; both lists stay empty when their key is missing, and batch_id
    /// binds to BatchId as in ChartFactorModel.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ChartICCountModel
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
        public string BatchId { get; set; }
        /// <summary>
        /// IC初始化模块列表
        /// </summary>
        [JsonProperty(PropertyName = "date_info", Required = Required.Default)]
        public List<ICCountModel> ICCount { get; set; } = new List<ICCountModel>();
        /// <summary>
        /// IC行业值
        /// </summary>
        [JsonProperty(PropertyName = "industry_info", Required = Required.Default)]
        public List<ICIndModel> ICIndustry { get; set; } = new List<ICIndModel>();
    }
    /// <summary>
    /// Each of the seven metrics is rounded to two decimals on read, for example icir 1.23456
    /// becomes 1.23; ICIndModel binds the same seven keys plus industry code and name.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ICCountModel
    {
        /// <summary>
        /// 日期
        /// </summary>
        [JsonProperty(PropertyName = "datetime", Required = Required.Default)]
        public string DateTime { get; set; }

        /// <summary>
        /// IC值
        /// </summary>
        [JsonProperty(PropertyName = "ic_mean", Required = Required.Default)]
        [JsonConverter(typeof(ApiPrecisionConverter))]
        public float ICMean { get; set; }
        /// <summary>
        /// IC Ratio值
        /// </summary>
        [JsonProperty(PropertyName = "icir", Required = Required.Default)]
        [JsonConverter(typeof(ApiPrecisionConverter))]
        public float ICIR { get; set; }
        /// <summary>
        /// RankIC值
        /// </summary>
        [JsonProperty(PropertyName = "rank_ic_mean", Required = Required.Default)]
        [JsonConverter(typeof(ApiPrecisionConverter))]
        public float RankICMean { get; set; }

        /// <summary>
        /// Rank IC Ratio值
        /// </summary>
        [JsonProperty(PropertyName = "rank_icir", Required = Required.Default)]
        [JsonConverter(typeof(ApiPrecisionConverter))]
        public float RankICIR { get; set; }

        /// <summary>
        /// T值
        /// </summary>
        [JsonProperty(PropertyName = "t_value_mean", Required = Required.Default)]
        [JsonConverter(typeof(ApiPrecisionConverter))]
        public float ValueMean { get; set; }
        /// <summary>
        /// abs_t_value_mean
        /// </summary>
        [JsonProperty(PropertyName = "abs_t_value_mean", Required = Required.Default)]
        [JsonConverter(typeof(ApiPrecisionConverter))]
        public float ValueMeanAbs { get; set; }
        /// <summary>
        /// 显著性比率
        /// </summary>
        [JsonProperty(PropertyName = "significant_ratio", Required = Required.Default)]
        [JsonConverter(typeof(ApiPrecisionConverter))]
        public float SignificantRatio { get; set; }
    }


    /// <summary>
    /// IC行业模型
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ICIndModel
    {
        /// <summary>
        /// 行业代码
        /// </summary>
        [JsonProperty(PropertyName = "industry_code", Required = Required.Default)]
        public string IndustryCode { get; set; }
        /// <summary>
        /// 行业名称
        /// </summary>
        [JsonProperty(PropertyName = "industry_name", Required = Required.Default)]
        public string IndustryName { get; set; }
        /// <summary>
        /// IC值
        /// </summary>
        [JsonProperty(PropertyName = "ic_mean", Required = Required.Default)]
        [JsonConverter(typeof(ApiPrecisionConverter))]
        public float ICMean { get; set; }
        /// <summary>
        /// IC Ratio值
        /// </summary>
        [JsonProperty(PropertyName = "icir", Required = Required.Default)]
        [JsonConverter(typeof(ApiPrecisionConverter))]
        public float ICIR { get; set; }
        /// <summary>
        /// RankIC值
        /// </summary>
        [JsonProperty(PropertyName = "rank_ic_mean", Required = Required.Default)]
        [JsonConverter(typeof(ApiPrecisionConverter))]
        public float RankICMean { get; set; }

        /// <summary>
        /// Rank IC Ratio值
        /// </summary>
        [JsonProperty(PropertyName = "rank_icir", Required = Required.Default)]
        [JsonConverter(typeof(ApiPrecisionConverter))]
        public float RankICIR { get; set; }

        /// <summary>
        /// T值
        /// </summary>
        [JsonProperty(PropertyName = "t_value_mean", Required = Required.Default)]
        [JsonConverter(typeof(ApiPrecisionConverter))]
        public float ValueMean { get; set; }
        /// <summary>
        /// abs_t_value_mean
        /// </summary>
        [JsonProperty(PropertyName = "abs_t_value_mean", Required = Required.Default)]
        [JsonConverter(typeof(ApiPrecisionConverter))]
        public float ValueMeanAbs { get; set; }
        /// <summary>
        /// 显著性比率
        /// </summary>
        [JsonProperty(PropertyName = "significant_ratio", Required = Required.Default)]
        [JsonConverter(typeof(ApiPrecisionConverter))]
        public float SignificantRatio { get; set; }
    }
}
