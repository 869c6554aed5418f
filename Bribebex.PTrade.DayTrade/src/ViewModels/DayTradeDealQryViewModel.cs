/*
 * Shows the day's deal records, either as received or summed per exchange, stock and buy/sell
 * direction. Refresh asks the DayTradeHelper singleton to query deals and only reports errors.
 * UpdateDealInfo builds the list from the helper's cached DealInfos. It runs when the window
 * opens, when IsGroup changes, and whenever DayTradeHelper.DealInfosRefresh fires between OnOpened
 * and OnClosed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.DayTrade.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.DayTrade.ViewModels
{
    /// <summary>
    /// 成交查询插件
    /// </summary>
    [Export("DayTradeDealQryViewModel",typeof(IPlugin))]
    [Export("DayTradeDealQueryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DayTradeDealQryViewModel : DayTradeQueryPlugin
    {
        /// <summary>
        /// 是否分组
        /// </summary>
        public bool IsGroup
        {
            get { return GetValue(() => this.IsGroup); }
            // The change callback rebuilds the display at once, so toggling grouping needs no new
            // query.
            set { SetValue(() => this.IsGroup, value, ()=> { this.UpdateDealInfo(); }); }
        }
        /// <summary>
        /// 查询结果数据集合（分组）
        /// </summary>
        public ObservableCollection<IDealQryResponse> GroupDealInfos
        {
            get { return GetValue(() => this.GroupDealInfos); }
            set { SetValue(() => this.GroupDealInfos, value); }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DayTradeDealQryViewModel()
        {
            //设置标题
            this.Title = "成交查询";
        }

        /// <summary>
        /// 窗体打开时执行
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            //更新界面显示
            UpdateDealInfo();

            // The display is built once before subscribing, so the window is filled even if no
            // refresh event ever comes. The event is reached through the type name, so it holds
            // this instance until OnClosed removes the handler.
            DayTradeHelper.DealInfosRefresh += UpdateDealInfo;
        }

        /// <summary>
        /// 窗体关闭时执行
        /// </summary>
        public override void OnClosed()
        {
            DayTradeHelper.DealInfosRefresh -= UpdateDealInfo;
            base.OnClosed();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        protected override async Task Refresh()
        {
            // Errors are shown in a message box; the list itself is rebuilt only by
            // UpdateDealInfo.
            Reply reply = await DayTradeHelper.Instance.QueryDealInfos();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "错误");
            }
        }

        /// <summary>
        /// 更新界面显示数据
        /// </summary>
        private void UpdateDealInfo()
        {
            // ToList takes a snapshot of the helper's collection so the grouping query reads a
            // fixed copy.
            List<IDealQryResponse> dealInfos = DayTradeHelper.Instance.DealInfos.ToList();
            //是否分组
            if (this.IsGroup)
            {
                //分组
                var groups = from d in dealInfos
                             group d by new { d.ExchangeType,d.StockCode,d.StockName,d.EntrustBS } into g
                             select new DealQryResponse()
                             {
                                 // Rows with the same exchange, code, name and direction merge
                                 // into one. Amounts, balances and fees are summed.
                                 ExchangeType = g.Key.ExchangeType,
                                 StockCode = g.Key.StockCode,
                                 StockName = g.Key.StockName,
                                 EntrustBS = g.Key.EntrustBS,
                                 BusinessAmount = g.Sum(d => d.BusinessAmount),
                                 BusinessBalance = g.Sum(d => d.BusinessBalance),
                                 BusinessPrice = g.Sum(d => d.BusinessAmount) == 0 ? 0 : g.Sum(d => d.BusinessBalance) / g.Sum(d => d.BusinessAmount),
                                 BusinessFare = g.Sum(d => d.BusinessFare)
                             };
                // A new collection replaces the old one, so the view rebinds to the whole grouped
                // result.
                this.GroupDealInfos = new ObservableCollection<IDealQryResponse>(groups);
                return;
            }
        }
    }
}
