using System;
using System.Collections.Generic;

namespace QUABERIX.Common.Models
{
    public interface IBondCalendarList { List<IBondCalendarItem> Data { get; set; } }
    public interface IBondCalendarItem { DateTime Date { get; set; } string ProdCode { get; set; } string ProdName { get; set; } string Content { get; set; } string Type { get; set; } }
}
