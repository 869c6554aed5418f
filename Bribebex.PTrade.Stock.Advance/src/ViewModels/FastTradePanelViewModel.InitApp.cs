using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using System.Windows;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class FastTradePanelViewModel : ToolPlugin
    {

        /// <summary>
        /// 页面初始化
        /// </summary>
        private async Task InitApp()
        {
            //获取委托列表，并去除新股申购，配股委托记录
            //此方法需要所有面板都需要监听委托刷新消息，若扩展面板没监听，会报错
            await SecuUser.TradeData.QueryEntrustInfo();

            // Copies the queried orders into _viewDictionary, skipping the two exchange types
            // filtered below. TryAdd keeps an entry already cached under the same key.
            foreach (var item in SecuUser.TradeData.EntrustDictionary)
            {
                //不读取配股和新股申购的委托记录。若委托成功，且此委托未在EntrustCache中，委托主键改变，交易程序会生成两笔委托记录。
                if (item.Value.ExchangeType != dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32486) && item.Value.ExchangeType != dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32492))
                {
                    // Only orders added here are known to _viewDictionary; the existing comment notes
                    // that a later order missing from it, with a changed key, shows up as two
                    // records.
                    _viewDictionary.TryAdd(item.Key, item.Value);
                }
            }

            // Panels refresh one at a time, each awaited before the next. A panel that throws
            // stops the loop, so InitTip and IsReady are never set.
            foreach (var panel in QueryPlugins.Panels)
            {
                //要求扩展面板在响应刷新事件中加入Try...catch语句
                //OnRfresh()不需要是一个异步方法，若是一个异步方法，推荐使用PTradeAwaiter.Handle(OnRfresh())
                await panel.OnRefresh();
            }

            InitTip = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(129320);
            // IsReady is set only after the tip has been shown for 500 ms.
            await Task.Delay(500);
            IsReady = true;
        }
    }
}
