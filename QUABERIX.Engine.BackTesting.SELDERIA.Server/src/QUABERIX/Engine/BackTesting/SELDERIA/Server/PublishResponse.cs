/*
 * Extends CommonResponse with the JSON array "publish_info_list" as FactorPublish items; if the
 * key is absent, the array stays null.
 */
using Newtonsoft.Json;

namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    public class PublishResponse : CommonResponse
    {
        /// <summary>
        /// 策略信息
        /// </summary>
        [JsonProperty("publish_info_list")]
        public FactorPublish[] FactorPublishList { get; set; }
    }
}
