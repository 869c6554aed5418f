/*
 * Describes one series read from JSON: name, series type, overlay type, color and nullable values,
 * where null entries leave gaps.
 */
using Newtonsoft.Json;

namespace QUABERIX.Engine.IQFormula
{
    public class Series
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public SeriesType Type { get; set; }

        [JsonProperty("overlay_type")]
        public OverlayType OverlayType { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("value")]
        public double?[] Value { get; set; }
    }
}
