/*
 * Ways to show a link. URL is an alias of Url (2) and Temporary is set to 3, so the last member
 * takes 4.
 */
using System.ComponentModel;

namespace Bribebex.PTrade.Core
{
    public enum UrlShowMode
    {
        [Description("全部")]
        All,
        [Description("仅名称")]
        Name,
        [Description("仅url")]
        Url,
        [Description("仅url")]
        URL = Url,
        Temporary = 3,
        [Description("超链接")]
        超链接
    }
}
