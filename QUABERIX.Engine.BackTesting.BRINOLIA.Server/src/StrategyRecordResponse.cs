/*
 * Fills three typed lists from a reply's data object as a side effect of assigning the Data
 * property. The setter walks three sections of that object, each found by a key from
 * StringResources.Lookup. Each section maps date-string property names to arrays of items, and
 * every item becomes a RecordInfo, AnnouncementInfo or SignalInfo stamped with that date. The
 * Get*Type helpers turn item strings into enum values, with a default when a string does not
 * match.
 */
using QUABERIX.Engine.BackTesting.BRINOLIA.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUABERIX.Engine.BackTesting.BRINOLIA.Server
{
    public class StrategyRecordResponse : CommonResponse
    {
        /// <summary>
        /// Backing field, so the setter can keep the raw object before parsing it.
        /// </summary>
        private JObject data;

        /// <summary>
        /// The lists must exist before Data is assigned, because the setter only appends to them.
        /// </summary>
        public StrategyRecordResponse()
        {
            this.Records = new List<RecordInfo>();
            this.Signals = new List<SignalInfo>();
            this.Announcements = new List<AnnouncementInfo>();
        }

        [JsonProperty("offset")]
        public int Offset { get; set; }

        [JsonProperty("data")]
        public JObject Data
        {
            get
            {
                return this.data;
            }
            // Parsing adds to the existing lists without clearing them, so assigning Data twice
            // duplicates entries. Any exception, such as a bad date or a value that won't convert,
            // is swallowed; the items added before it stay, and the raw object is still stored.
            set
            {
                this.data = value;
                try
                {
                    JToken records = this.Data[StringResources.Lookup.Get(400)];
                    // Only this first section is checked for absence. If a later section is
                    // missing, its foreach throws into the catch, so parsing stops there.
                    if (records == null)
                    {
                        return;
                    }
                    foreach (JToken token in records)
                    {
                        // Only JProperty children are read; the property name is the date and its
                        // value is the array of items.
                        var property = token as JProperty;
                        if (property != null)
                        {
                            // DateTime.Parse uses the current culture, so a property name it
                            // cannot read sends control to the catch and ends parsing.
                            DateTime date = DateTime.Parse(property.Name);
                            foreach (JToken item in property.Value)
                            {
                                var record = new RecordInfo();
                                record.DateTime = date;
                                record.Key = item.Value<string>(StringResources.Lookup.Get(416));
                                record.Value = item.Value<double>(StringResources.Lookup.Get(426));
                                // A missing or unknown type string falls back to the helper's
                                // default instead of failing.
                                record.PointType = GetPointType(item.Value<string>(StringResources.Lookup.Get(440)));
                                record.MapType = GetMapType(item.Value<string>(StringResources.Lookup.Get(464)));
                                this.Records.Add(record);
                            }
                        }
                    }
                    // This section has the same date-to-items layout as the one above.
                    foreach (JToken token in this.Data[StringResources.Lookup.Get(484)])
                    {
                        var property = token as JProperty;
                        if (property != null)
                        {
                            DateTime date = DateTime.Parse(property.Name);
                            foreach (JToken item in property.Value)
                            {
                                var announcement = new AnnouncementInfo();
                                announcement.DateTime = date;
                                announcement.Title = item.Value<string>(StringResources.Lookup.Get(512));
                                announcement.Message = item.Value<string>(StringResources.Lookup.Get(526));
                                announcement.MapType = GetMapType(item.Value<string>(StringResources.Lookup.Get(464)));
                                this.Announcements.Add(announcement);
                            }
                        }
                    }
                    // Signals are parsed last, so a failure in either earlier section leaves this
                    // list empty.
                    foreach (JToken token in this.Data[StringResources.Lookup.Get(544)])
                    {
                        var property = token as JProperty;
                        if (property != null)
                        {
                            DateTime date = DateTime.Parse(property.Name);
                            foreach (JToken item in property.Value)
                            {
                                var signal = new SignalInfo();
                                signal.DateTime = date;
                                signal.Price = item.Value<double>(StringResources.Lookup.Get(560));
                                signal.SignalType = GetSignalType(item.Value<string>(StringResources.Lookup.Get(574)));
                                signal.MapType = GetMapType(item.Value<string>(StringResources.Lookup.Get(464)));
                                this.Signals.Add(signal);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Case-insensitive parse; null, empty or unknown text gives PointType.None. Enum.TryParse
        /// also accepts numeric strings, which map to that underlying value even if it is not a
        /// named member.
        /// </summary>
        public PointType GetPointType(string value)
        {
            PointType result;
            if(Enum.TryParse<PointType>(value, true, out result))
            {
                return result;
            }
            return PointType.None;
        }

        /// <summary>
        /// Falls back to MapType.Left, so an item without a recognised map type is handled like
        /// Left.
        /// </summary>
        public MapType GetMapType(string value)
        {
            MapType result;
            if (Enum.TryParse<MapType>(value, true, out result))
            {
                return result;
            }
            return MapType.Left;
        }

        /// <summary>
        /// Text that is not a SignalType name becomes SignalType.Ignore.
        /// </summary>
        public SignalType GetSignalType(string value)
        {
            SignalType result;
            if (Enum.TryParse<SignalType>(value, true, out result))
            {
                return result;
            }
            return SignalType.Ignore;
        }

        /// <summary>
        /// Filled only by the Data setter. If a caller sets this list to null, the next Data
        /// assignment fails at the first Add and adds nothing.
        /// </summary>
        public List<RecordInfo> Records
        {
            get;
            set;
        }

        public List<SignalInfo> Signals
        {
            get;
            set;
        }

        public List<AnnouncementInfo> Announcements
        {
            get;
            set;
        }
    }
}
