/*
 * Maps one research report record onto IReportItem, and parses its publish date into a DateTime
 * with PublishDateConverter.
 */
using System;
using Newtonsoft.Json;
using QUABERIX.Common.Models;

namespace QUABERIX.InformationAdapter.TortaRel
{
    public class TALTATORReportItem : IReportItem
    {
        [JsonProperty("org_name")]
        public string OrgName { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("text_id")]
        public string TextId { get; set; }

        [JsonConverter(typeof(PublishDateConverter))]
        [JsonProperty("info_publ_date")]
        public DateTime PublishDate { get; set; }

        /// <summary>
        /// URL has no JsonProperty, so Newtonsoft binds it by its own property name.
        /// </summary>
        public string URL { get; set; }
    }
}
