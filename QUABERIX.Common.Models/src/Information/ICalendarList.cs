using System;
using System.Collections.Generic;

namespace QUABERIX.Common.Models
{
    public interface ICalendarList { List<ICalendarItem> Data { get; set; } }
    public interface ICalendarItem { string Date { get; set; } string ProdCode { get; set; } string ProdName { get; set; } string Content { get; set; } string Type { get; set; } }
}
