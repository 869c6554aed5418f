using System.Collections.Generic;

namespace QUABERIX.Common.Models
{
    public interface IAnnouncementList
    {
        List<IAnnouncementItem> Data { get; set; }
    }
}
