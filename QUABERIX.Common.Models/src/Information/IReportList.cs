using System.Collections.Generic;

namespace QUABERIX.Common.Models
{
    public interface IReportList
    {
        List<IReportItem> Data { get; set; }
    }
}
