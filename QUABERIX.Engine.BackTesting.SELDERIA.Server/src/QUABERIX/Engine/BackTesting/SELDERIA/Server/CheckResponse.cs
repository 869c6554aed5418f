/*
 * Server reply that lists factor submissions, with each FactorCheck holding the submission details
 * and the linked FactorStrategy read from strategy_version_info.
 */
using System;

namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    public class CheckResponse : CommonResponse
    {
        [Newtonsoft.Json.JsonPropertyAttribute("factor_check_list")]
        public FactorCheck[] FactorCheckList { get; set; }
    }

    /// <summary>
    /// SubmitTime is a non-nullable DateTime, while LastTime and Status are nullable, so only the
    /// latter two accept a JSON null.
    /// </summary>
    public class FactorCheck
    {
        /// <summary>
        /// 分享码
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("shell_code")]
        public string ShellCode { get; set; }

        /// <summary>
        /// 提交时间
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("submit_time")]
        public DateTime SubmitTime { get; set; }

        /// <summary>
        /// 策略版本
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("strategy_version")]
        public string StrategyVersion { get; set; }

        /// <summary>
        /// 第几次上传
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("commit_count")]
        public int CommitCount { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("remark")]
        public string Remark { get; set; }

        /// <summary>
        /// Derived view of Remark, parsed as a JSON array of RemarkInfo on every read. Each get
        /// returns a new array, so editing it leaves Remark unchanged.
        /// </summary>
        public RemarkInfo[] Remarks
        {
            get
            {
                // A null or empty Remark yields an empty array without parsing; a malformed
                // non-empty string makes the deserializer throw.
                if (string.IsNullOrEmpty(this.Remark)) { return new RemarkInfo[0]; }

                return Newtonsoft.Json.JsonConvert.DeserializeObject<RemarkInfo[]>(this.Remark);
            }
            // Assignments are discarded, so deserializing a "Remarks" key has no effect and Remark
            // alone carries the data.
            set { }
        }

        [Newtonsoft.Json.JsonPropertyAttribute("submit_id")]
        public string SubmitId { get; set; }

        /// <summary>
        /// 最后回测时间
        /// </summary>
        [Newtonsoft.Json.JsonProperty("last_time")]
        public DateTime? LastTime { get; set; }

        /// <summary>
        /// 用户id
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("user_id")]
        public string UserId { get; set; }

        /// <summary>
        /// 分类id
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("category_info")]
        public string CategoryInfo { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("status")]
        public int? Status { get; set; }

        /// <summary>
        /// Nested strategy object that stays null when the key is absent.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("strategy_version_info")]
        public FactorStrategy FactorStrategy { get; set; }
    }
}
