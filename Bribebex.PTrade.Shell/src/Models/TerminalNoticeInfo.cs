/*
 * Pairs a notice query response with an IPage value. Both are object references held through
 * GetValue/SetValue, and nothing links one to the other.
 */
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.Models
{
    public class TerminalNoticeInfo : BindableBase
    {
        /// <summary>
        /// 公告查询信息
        /// </summary>
        public TerminalNoticeQryResponse NoticeQryInfo
        {
            get { return GetValue(() => NoticeQryInfo); }
            set { SetValue(() => NoticeQryInfo, value); }
        }

        /// <summary>
        /// Stored by reference; this class neither creates nor disposes the page.
        /// </summary>
        public IPage WebPagePlugin
        {
            get { return GetValue(() => WebPagePlugin); }
            set { SetValue(() => WebPagePlugin, value); }
        }
    }
}
