using System.Collections.Generic;

namespace QUABERIX.Common.Models
{
    public interface INewsList
    {
        List<INewsItem> Data { get; set; }
    }
}
