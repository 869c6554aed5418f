using QUABERIX.Adapter.Communication;
using Newtonsoft.Json;
using System;

namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    /// <summary>
    /// 回测策略
    /// </summary>
    public class FactorStrategy : StrategyInfo
    {
        /// <summary>
        /// 获取或设置因子回测信息
        /// </summary>
        /// <value>
        /// The factor information.
        /// </value>
        [JsonProperty("factor_info")]
        public FactorInfo FactorInfo { get; set; }

        #region StrategyInfo
        /// <summary>
        /// 获取或设置比较基准
        /// </summary>
        /// <value>
        /// 比较基准
        /// </value>
        [JsonProperty("benchmark")]
        public override string Benchmark { get; set; }
        /// <summary>
        /// 获取或设置股票池ID
        /// </summary>
        /// <value>
        /// 股票池
        /// </value>
        [JsonProperty("universe")]
        public int UniverseId { get; set; }
        /// <summary>
        /// 策略股票池
        /// </summary>
        public override string Universe
        {
            // Universe has no JsonProperty, so only the numeric id travels in JSON; the name is
            // resolved through Api each time it is read, and setting a name stores whatever id Api
            // maps it to.
            get { return Api.GetUniverse(UniverseId); }
            set { UniverseId = Api.GetUniverse(value); }
        }

        /// <summary>
        /// 获取或设置用户ID
        /// </summary>
        /// <value>
        /// 用户ID
        /// </value>
        [JsonProperty("user_id")]
        public string UserId { get; set; }
        /// <summary>
        /// 获取或设置创建时间
        /// </summary>
        /// <value>
        /// 创建时间
        /// </value>
        [JsonProperty("create_time")]
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 获取或设置类别ID
        /// <para>
        /// 0: 因子指数, 1: 选股策略, 2: 择时策略, 3: 因子策略, 4: 因子择时策略, 5: 因子监控
        /// </para>
        /// </summary>
        /// <value>
        /// 类别ID
        /// </value>
        [JsonProperty("category_id")]
        public string CategoryId { get; set; }

        /// <summary>
        /// 是否删除
        /// </summary>
        public bool? Deleted { get; set; }
        /// <summary>
        /// 获取或设置回测频率
        /// </summary>
        /// <value>
        /// 回测频率
        /// </value>
        [JsonProperty("frequency")]
        public override string Frequency { get; set; }
        /// <summary>
        /// 获取或设置回测结束时间
        /// </summary>
        /// <value>
        /// 回测结束时间
        /// </value>
        [JsonProperty("end_date")]
        public override DateTime EndDate { get; set; }
        /// <summary>
        /// 获取或设置备注
        /// </summary>
        /// <value>
        /// 备注
        /// </value>
        [JsonProperty("remark")]
        public string Remark { get; set; }

        /// <summary>
        /// Remarks is computed from the Remark JSON string on every read, so each call deserializes
        /// anew and edits to the returned array are not kept; the setter discards its value.
        /// </summary>
        public RemarkInfo[] Remarks
        {
            get 
            {
                // An empty or null Remark yields an empty array rather than null, so callers can
                // iterate without a null check.
                if (string.IsNullOrEmpty(Remark))
                {
                    return new RemarkInfo[0];
                }
                // A non-empty Remark that is not a JSON array of RemarkInfo makes JsonConvert
                // throw here, so every read of Remarks fails until Remark is replaced.
                return JsonConvert.DeserializeObject<RemarkInfo[]>(this.Remark??string.Empty); 
            }
            set
            {
            }
        }

        /// <summary>
        /// 获取或设置策略ID
        /// </summary>
        /// <value>
        /// 策略ID
        /// </value>
        [JsonProperty("strategy_id")]
        public override string StrategyId { get; set; }
        /// <summary>
        /// 获取或设置策略提交ID
        /// </summary>
        /// <value>
        /// 策略提交ID
        /// </value>
        [JsonProperty("submit_id")]
        public string SubmitId { get; set; }
        /// <summary>
        /// 获取或设置已审核次数
        /// </summary>
        /// <value>
        /// 已审核次数
        /// </value>
        [JsonProperty("run_counts")]
        public int? RunCounts { get; set; }
        /// <summary>
        /// 获取或设置历史版本数量
        /// </summary>
        /// <value>
        /// 历史版本数量
        /// </value>
        [JsonProperty("versions_count")]
        public int HistroyVersionCount { get; set; }
        /// <summary>
        /// 获取或设置审核类型
        /// <para>
        /// run:首次审核, compile: 编译, simulate: 模拟交易, trade: 实盘
        /// </para>
        /// </summary>
        /// <value>
        /// 审核类型
        /// </value>
        [JsonProperty("business_type")]
        public override string BusinessType { get; set; }
        /// <summary>
        /// 获取或设置回测开始时间
        /// </summary>
        /// <value>
        /// 回测开始时间
        /// </value>
        [JsonProperty("start_date")]
        public override DateTime StartDate { get; set; }
        /// <summary>
        /// 获取或设置策略代码
        /// </summary>
        /// <value>
        /// 策略代码
        /// </value>
        [JsonProperty("content")]
        public override string StrategyContent { get; set; }
        /// <summary>
        /// 获取或设置策略名称
        /// </summary>
        /// <value>
        /// 策略名称
        /// </value>
        [JsonProperty("strategy_name")]
        public override string StrategyName { get; set; }
        /// <summary>
        /// 获取或设置策略英文名称
        /// </summary>
        /// <value>
        /// 策略英文名称
        /// </value>
        public override string StrategyEnglishName
        {
            // The English name lives inside FactorInfo, so it is serialized under factor_info
            // rather than as a top-level field.
            get
            {
                // A strategy without factor info reads as an empty name instead of throwing.
                if (this.FactorInfo == null)
                {
                    return string.Empty;
                }
                return this.FactorInfo.FactorEngName;
            }
            set
            {
                // Setting the name creates FactorInfo on demand, so after the first set
                // factor_info is no longer null when serialized.
                if (this.FactorInfo == null)
                {
                    this.FactorInfo = new FactorInfo();
                }
                this.FactorInfo.FactorEngName = value;
            }
        }
        /// <summary>
        /// 获取或设置修改时间
        /// </summary>
        /// <value>
        /// 修改时间
        /// </value>
        [JsonProperty("last_time")]
        public DateTime LastTime { get; set; }
        /// <summary>
        /// 获取或设置类别信息
        /// </summary>
        /// <value>
        /// 类别信息
        /// </value>
        [JsonProperty("category_info")]
        public string CategoryInfo { get; set; }
        /// <summary>
        /// 获取或设置状态
        /// <para>
        /// 0:"未审核", 未完成首次审核
        /// 1:"已审核", 完成首次审核
        /// 2: "编译中",
        /// 3: "模拟交易",
        /// 4: "实盘",
        /// 5: "等待审核",
        /// 6: "审核不通过",
        /// 7: "已转移策略",
        /// 8: "编译失败",
        /// 9: "平台审核不通过",
        /// 10: "暂停模拟",
        /// 11: "暂停实盘",
        /// 12: "手动暂停"
        /// </para>
        /// </summary>
        /// <value>
        /// 状态
        /// </value>
        [JsonProperty("status")]
        public int? Status { get; set; }

        /// <summary>
        /// 策略描述
        /// </summary>
        public string Memo
        {
            // Memo follows the same rule as StrategyEnglishName: stored in FactorInfo, empty when
            // FactorInfo is null.
            get
            {
                if (this.FactorInfo == null)
                {
                    return string.Empty;
                }
                return this.FactorInfo.Memo;
            }
            set
            {
                // Assigning Memo creates FactorInfo if needed, which also makes factor_info appear
                // in the serialized output.
                if (this.FactorInfo == null)
                {
                    this.FactorInfo = new FactorInfo();
                }
                this.FactorInfo.Memo = value;
            }
        }

        /// <summary>
        /// Read-only status is derived only from the owner id, so assigning ReadOnly has no effect.
        /// </summary>
        public override bool ReadOnly
        {
            // Strategies owned by the admin or live-trading account ids from Api are treated as
            // read-only.
            get { return this.UserId == Api.AdminId || this.UserId == Api.LiveTradingId; }
            set { }
        }
        #endregion
    }
}
