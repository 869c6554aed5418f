using System;
using System.Collections.Generic;

namespace QUABERIX.Common.Models
{
    public interface IEconomicCalendarList { List<IEconomicCalendarItem> Data { get; set; } }
    public interface IEconomicCalendarItem { string Date { get; set; } string Time { get; set; } string Country { get; set; } string IndexName { get; set; } string PredictValue { get; set; } string PreValue { get; set; } string PublishValue { get; set; } string Importance { get; set; } }
}
