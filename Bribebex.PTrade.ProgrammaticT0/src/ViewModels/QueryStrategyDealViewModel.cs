/*
 * Shows strategy deals in the detail panel. Its refresh passes the current scheme's numbers to the
 * shared T0 trade service, and opening the plugin does nothing.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.ProgrammaticT0.ViewModels
{
    /// <summary>
    /// 查询策略成交插件
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryStrategyDealViewModel", typeof(IPlugin))]
    public class QueryStrategyDealViewModel : T0TradePlugin
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryStrategyDealViewModel()
            : base()
        {

        }

        /// <summary>
        /// 插件被激活
        /// </summary>
        public override void OnOpened()
        {
        }

        /// <summary>
        /// The one-millisecond delay makes the rest of the method run as a continuation after the
        /// await, and the query result is not returned here.
        /// </summary>
        protected override async Task Refresh()
        {
            await global::System.Threading.Tasks.Task.Delay(1);
            // With no scheme selected, refresh does nothing.
            if (T0TradeService.Instance.StrategySchemeInfo != null)
            {
                T0TradeService.Instance.QueryStrategySchemeDeal(T0TradeService.Instance.StrategySchemeInfo.SchemeNo,
                                                                T0TradeService.Instance.StrategySchemeInfo.StrategyNo);
            }
        }
    }
}
