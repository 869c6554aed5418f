using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    /// <summary>
    /// A blank placeholder tab: OTCFundViewModel asks for its subscription and redemption calculators
    /// (申购减仓计算, 赎回减仓计算), its static profit-and-loss tab (静态盈亏查询) and its order tab (订单查询), and
    /// sets only their title and refresh button. No file shows what these compute: no request computes
    /// shares or fees, no file gives a profit-and-loss formula, and none tells 订单 from 委托. So each
    /// lookup gets this tab, which lists nothing.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("OTCProdArsQryPlugin", typeof(IPlugin))]
    [Export("OTCProdArsRetQryPlugin", typeof(IPlugin))]
    [Export("OTCStaticWinLosQryPlugin", typeof(IPlugin))]
    [Export("OTCOrderQueryPlugin", typeof(IPlugin))]
    public class QueryOTCBlankViewModel : QueryPlugin
    {
    }
}
