using System;

namespace QUABERIX.Common.Models
{
    public interface IReportItem
    {
        DateTime PublishDate { get; set; }
        string TextId { get; set; }
        string Title { get; set; }
        string URL { get; set; }
    }
}
