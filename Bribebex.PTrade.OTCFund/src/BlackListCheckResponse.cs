using Newtonsoft.Json;

namespace Bribebex.PTrade.OTCFund
{
    /// <summary>
    /// Both flags arrive as strings, not numbers or booleans, so checks must compare against "1"
    /// and "0".
    /// </summary>
    public class BlackListCheckResponse : IResult
    {
        /// <summary>
        /// 1-是， 0-否， null-异常：可能信息不完善
        /// "isInBlackList":"1"
        /// </summary>
        [JsonProperty("isInBlackList")]
        public string IsInBlackList { get; set; }

        /// <summary>
        /// 分行内部黑名单  1-是， 0-否
        /// isInBlackList为''时 ，inBlackList有返回
        /// "inBlackList":"1"
        /// </summary>
        [JsonProperty("inBlackList")]
        public string InBlackList { get; set; }
    }
}
