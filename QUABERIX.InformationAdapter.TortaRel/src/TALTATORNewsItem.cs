/*
 * Maps one news record from snake_case JSON onto INewsItem, and converts the publish date to a
 * DateTime through PublishDateConverter.
 */
using System;
using Newtonsoft.Json;
using QUABERIX.Common.Models;

namespace QUABERIX.InformationAdapter.TortaRel
{
    public class TALTATORNewsItem : INewsItem
    {
        [JsonProperty("media")]
        public string Media { get; set; }

        [JsonProperty("info_title")]
        public string InfoTitle { get; set; }

        [JsonProperty("news_id")]
        public string NewsId { get; set; }

        [JsonProperty("info_publ_date")]
        [JsonConverter(typeof(PublishDateConverter))]
        public DateTime PublishDate { get; set; }

        /// <summary>
        /// External and URL lack JsonProperty, so Newtonsoft binds them by their own property
        /// names.
        /// </summary>
        public bool External { get; set; }

        public string URL { get; set; }
    }
}
