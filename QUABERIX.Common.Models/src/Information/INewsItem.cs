using System;

namespace QUABERIX.Common.Models
{
    public interface INewsItem
    {
        bool External { get; set; }
        string InfoTitle { get; set; }
        string Media { get; set; }
        string NewsId { get; set; }
        DateTime PublishDate { get; set; }
        string URL { get; set; }
    }
}
