using System.Collections.Generic;

namespace QUABERIX.Common.Models
{
    public interface IMarqueeList
    {
        List<IMarqueeItem> Data { get; set; }
    }
}
