using System;

namespace QUABERIX.Common.Models
{
    public interface IAnnouncementItem
    {
        string FileType { get; set; }
        string InfoTitle { get; set; }
        DateTime PublishDate { get; set; }
        string SourceName { get; set; }
        string URL { get; set; }
        string URLId { get; set; }
    }
}
