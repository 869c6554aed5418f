/*
 * Maps one announcement record from the source's snake_case JSON keys onto the IAnnouncementItem
 * contract, and turns the publish date into a DateTime through PublishDateConverter.
 */
using System;
using Newtonsoft.Json;
using QUABERIX.Common.Models;

namespace QUABERIX.InformationAdapter.TortaRel
{
    public class TALTATORAnnouncementItem : IAnnouncementItem
    {
        [JsonProperty("secu_code")]
        public string ProdCode { get; set; }

        [JsonProperty("secu_abbr")]
        public string ProdName { get; set; }
        /// <summary>
        /// URL has no JsonProperty attribute, so Newtonsoft binds it by the property name itself
        /// rather than by a snake_case key.
        /// </summary>
        public string URL { get; set; }

        [JsonProperty("media")]
        public string Media { get; set; }

        [JsonProperty("info_title")]
        public string InfoTitle { get; set; }

        [JsonProperty("url_id")]
        public string URLId { get; set; }

        [JsonProperty("file_type")]
        public string FileType { get; set; }

        [JsonProperty("info_publ_date")]
        [JsonConverter(typeof(PublishDateConverter))]
        public DateTime PublishDate { get; set; }

        [JsonProperty("sourceName")]
        public string SourceName { get; set; }
    }
}
