/*
 * Maps one marquee headline from the source's JSON onto IMarqueeItem, and keeps the publish date
 * as a string shaped by MarqueePublishDateConverter.
 */
using Newtonsoft.Json;
using QUABERIX.Common.Models;

namespace QUABERIX.InformationAdapter.TortaRel
{
    public class TALTATORMarqueeItem : IMarqueeItem
    {
        [JsonProperty("id")]
        public string ID { get; set; }
        [JsonProperty("source_code")]
        public string SourceCode { get; set; }

        [JsonProperty("source_name")]
        public string SourceName { get; set; }

        [JsonProperty("publish_date")]
        [JsonConverter(typeof(MarqueePublishDateConverter))]
        public string PublishDate { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }


        [JsonProperty("url")]
        public string Url { get; set; }
        [JsonProperty("author")]
        public string Author { get; set; }

        /// <summary>
        /// External has no JsonProperty, so it binds only to a JSON key named after the property
        /// itself.
        /// </summary>
        public bool External { get; set; }
    }
}
