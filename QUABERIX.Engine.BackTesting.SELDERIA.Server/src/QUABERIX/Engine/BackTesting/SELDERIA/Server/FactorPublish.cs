using Newtonsoft.Json;
using System;

namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    /// <summary>
    /// 因子发布结果
    /// </summary>
    public class FactorPublish
    {
        /// <summary>
        /// 股票池，universe
        /// </summary>
        [JsonProperty("universe")]
        public string Universe { get; set; }

        /// <summary>
        /// 类目， category_info
        /// </summary>
        [JsonProperty("category_info")]
        public string CategoryInfo { get; set; }

        /// <summary>
        /// 策略名称
        /// </summary>
        [JsonProperty("strategy_name")]
        public string StrategyName { get; set; }

        /// <summary>
        /// 业务类型， business_type
        /// </summary>
        [JsonProperty("business_type")]
        public string BusinessType { get; set; }

        /// <summary>
        /// 数据频率， frequency
        /// </summary>
        [JsonProperty("frequency")]
        public string Frequency { get; set; }

        /// <summary>
        /// 发布类型，type
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// 开始日期，start_date
        /// </summary>
        [JsonProperty("start_date")]
        public DateTime StartDate { get; set; }

        /// <summary>
        /// 策略id，strategy_id
        /// </summary>
        [JsonProperty("strategy_id")]
        public string StrategyId { get; set; }

        /// <summary>
        /// 回调的发布id，publish_id
        /// </summary>
        [JsonProperty("publish_id")]
        public string PublishId { get; set; }

        /// <summary>
        /// 创建时间，create_time
        /// </summary>
        [JsonProperty("create_time")]
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 结束时间， end_date
        /// </summary>
        [JsonProperty("end_date")]
        public string EndDate { get; set; }

        /// <summary>
        /// 因子值，content
        /// </summary>
        [JsonProperty("content")]
        public string Content { get; set; }

        /// <summary>
        /// 因子结果
        /// ０：表示读取中，１：表示完成，－１：报错
        /// </summary>
        [JsonProperty("status")]
        public int Status
        {
            // Being a non-nullable int, a response that lacks "status" leaves this at 0. That
            // reads the same as "still loading", so a missing status cannot be told apart from
            // work in progress. Per the summary, 1 means finished and -1 means an error.
            get;set;
        }

        /// <summary>
        /// 基准，benchmark
        /// </summary>
        [JsonProperty("benchmark")]
        public string Benchmark { get; set; }

        /// <summary>
        /// 用户id，user_id
        /// </summary>
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        /// <summary>
        /// 最近编辑用户id, last_edit_user_id
        /// </summary>
        [JsonProperty("last_edit_user_id")]
        public string LastEditUserId { get; set; }

        /// <summary>
        /// 类目id, category_id
        /// </summary>
        [JsonProperty("category_id")]
        public string CategoryId { get; set; }

        /// <summary>
        /// 备注信息, remark
        /// </summary>
        [JsonProperty("remark")]
        public string Remark { get; set; }

        /// <summary>
        /// 备注消息
        /// </summary>
        public RemarkInfo[] Remarks
        {
            // Each read parses Remark again and returns a new array. Changes made to the returned
            // elements never reach Remark, and reading in a loop repeats the parse every time.
            get
            {
                // Null and "" both give an empty array rather than null, so callers can enumerate
                // the result without a null check. A Remark of only whitespace is not caught here
                // and goes on to the parser.
                if (string.IsNullOrEmpty(this.Remark))
                {
                    return new RemarkInfo[0];
                }
                else
                {
                    // Remark must hold a JSON array of objects with datetime, author and content
                    // keys. Text that is not valid JSON, or is a single object instead of an
                    // array, makes this getter throw. A Remark of "[]" gives an empty array, the
                    // same as the empty case above.
                    return JsonConvert.DeserializeObject<RemarkInfo[]>(this.Remark);
                }
            }
            // Anything assigned here is dropped, so Remark stays the only stored form.
            // Newtonsoft.Json also writes this property out under the key "Remarks" next to
            // "remark", because it is public, readable and carries no JsonIgnore. When reading
            // JSON, a "Remarks" value reaches this setter and is lost; remarks come back only
            // through "remark".
            set
            {

            }
        }

        /// <summary>
        /// shell_code
        /// </summary>
        [JsonProperty("shell_code")]
        public string ShellCode { get; set; }
    }

    /// <summary>
    /// 备注信息
    /// </summary>
    public class RemarkInfo
    {
        /// <summary>
        /// 时间
        /// </summary>
        [JsonProperty("datetime")]
        public DateTime Datetime { get; set; }

        /// <summary>
        /// 作者
        /// </summary>
        [JsonProperty("author")]
        public string Author { get; set; }

        /// <summary>
        /// 备注内容
        /// </summary>
        [JsonProperty("content")]
        public string Content { get; set; }
    }

    /// <summary>
    /// 因子内容
    /// </summary>
    public class FactorInfo
    {
        /// <summary>
        /// 因子编号
        /// </summary>
        [JsonProperty("factor_id")]
        public string FactorId { get; set; }

        /// <summary>
        /// 起始日期
        /// </summary>
        [JsonProperty("start_date")]
        public string StartDate { get; set; }

        /// <summary>
        /// 因子尺度
        /// </summary>
        [JsonProperty("factor_scale")]
        public string Factor_scale { get; set; }

        /// <summary>
        /// 更新模式
        /// </summary>
        [JsonProperty("update_mode")]
        public string UpdateMode { get; set; }

        /// <summary>
        /// 因子频率
        /// </summary>
        [JsonProperty("factor_frequency")]
        public string FactorFrequency { get; set; }

        /// <summary>
        /// 因子权限
        /// </summary>
        [JsonProperty("factor_access")]
        public string FactorAccess { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        [JsonProperty("end_date")]
        public string EndDate { get; set; }

        /// <summary>
        /// 因子英文名
        /// </summary>
        [JsonProperty("factor_eng_name")]
        public string FactorEngName { get; set; }

        /// <summary>
        /// 因子类目Id
        /// </summary>
        [JsonProperty("category_id")]
        public string CategoryId { get; set; }

        /// <summary>
        /// 因子单位
        /// </summary>
        [JsonProperty("factor_unit")]
        public string FactorUnit { get; set; }

        /// <summary>
        /// 因子中文名
        /// </summary>
        [JsonProperty("factor_chi_name")]
        public string FactorChiName { get; set; }

        /// <summary>
        /// 用户id
        /// </summary>
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        /// <summary>
        /// 数据源
        /// </summary>
        [JsonProperty("data_source")]
        public string DataSource { get; set; }

        /// <summary>
        /// 备忘录
        /// </summary>
        [JsonProperty("memo")]
        public string Memo { get; set; }

        /// <summary>
        /// 估值准则
        /// </summary>
        [JsonProperty("valuation_criteria")]
        public string  ValuationCriteria{get;set;}

        /// <summary>
        /// 因子状态
        /// </summary>
        [JsonProperty("factor_status")]
        public string FactorStatus{get;set;}
    }

    
}
