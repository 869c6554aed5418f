// Left out (named in the README): members of other versions of the fast-trade panel, moved out of
// its pieces; nothing in this version calls them: another program's tri-state treasury query
// tabs and field configuration (.3), an entrust-list wait over another API version's pushed
// DataSet and EntrustQueryAsync (.4), a quick order and convertible-bond queue (.5) and an order
// check chain (.6) over members no piece holds. This version's order path is Buy/Sell in
// FastTradePanelViewModel.Added.cs over the checks of .3 and .4.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class FastTradePanelViewModel
    {
        /// <summary>
        /// 加载查询面板
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitQueryPlugins()
        {
            QueryPlugins = IoC.Get<IPlugin>("QueryGroupPanel") as IQueryGroupPanel;

            IQueryPlugin plugin = IoC.Get<IPlugin>("BorrowTreasuryList") as IQueryPlugin;
            plugin.Title = "国债借购";
            plugin.ShowRefresh = false;
            plugin.Filter = ur0jI4sOPT;
            plugin.TradeMenuId = this.TradeMenuId;

            IQueryPlugin plugin2 = IoC.Get<IPlugin>("SellBackTreasuryList") as IQueryPlugin;
            plugin2.Title = "国债回售";
            plugin2.ShowRefresh = false;
            plugin2.Filter = nx4jiqsvL7;

            IQueryPlugin plugin3 = IoC.Get<IPlugin>("MutualFundList") as IQueryPlugin;
            plugin3.Title = "证券代码";
            plugin3.ShowRefresh = false;
            plugin3.Filter = item =>
            {
                var en = (MutualFundField)item;
                // Only business 112 entries are listed, and statuses 4, 5 and 6 are excluded.
                return en.EntrustStatus != "4" && en.EntrustStatus != "5" && en.EntrustStatus != "6" && en.BusinessId == "112";
            };
            plugin3.TradeMenuId = this.TradeMenuId;

            IQueryPlugin plugin4 = IoC.Get<IPlugin>("SecuInfoList") as IQueryPlugin;
            plugin4.Title = "证券代码（其它）";
            plugin4.ShowRefresh = false;

            // Order of addition sets the tab order.
            QueryPlugins.Panels.Add(plugin);
            QueryPlugins.Panels.Add(plugin2);
            QueryPlugins.Panels.Add(plugin3);
            QueryPlugins.Panels.Add(plugin4);

            // The panel to select is chosen by the entrust interface, not by position.
            QueryPlugins.Select<IQueryEntrustPlugin>();
        }

        /// <summary>
        /// 获取活动面板配置
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<ConfigItem> GetConfigItem(string bsType, string modeType)
        {
            var filter = UJJjhFcpK1(bsType, modeType);

            var configItems = Global.SystemConfig[PageItem.TradeFeature][Feature.TriStateTreasuryTradeFieldFullConfig].Items;
            List<ConfigItem> curr = new List<ConfigItem>();
            // Only keys present in the filter for this direction and mode are kept, in
            // configuration order.
            foreach (var item in configItems.Where(config => filter.Contains(config.Key)).Select(config => config))
            {
                // This renames the shared config item in place, so the changed name is seen by
                // every other reader of the global configuration.
                if (item.Key == EntrustField.FIELD_FUND_SHARE_WHOLE)
                    item.Name = "参考查看全部委托信息按钮";
                curr.Add(item);
            }
            return curr;
        }

        /// <summary>
        /// 获得成功委托的证券列表
        /// </summary>
        /// <param name="entrustBuyPrice"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Task<int> WhenGetAllEntrustListAsync(double entrustBuyPrice)
        {
            var taskS = new TaskCompletionSource<int>();


            // The blocking wait runs on a pool thread so the UI stays responsive. The task only
            // completes once OnSecuEntrustUpdated has queued an item, and it waits with no
            // timeout.
            Task.Factory.StartNew(() =>
            {
                // Under this right no query is sent; the method only waits for the next pushed
                // entrust update.
                if (SpecialRightHelper.GetRightByIndex(12, "单台保廖券商定义"))
                {
                    do
                    {
                        Thread.Sleep(20);
                    } while (A3Kj6pcsQH.Count == 0);

                    // Take removes the item, so each pushed update is used by one waiter only.
                    taskS.SetResult(A3Kj6pcsQH.Take().DataSet.Tables.GetRowCount());
                    return;
                }

                int orderId = RequestId.New();
                var request = new EntrustQryRequest(SecuUser);
                request.StockAccount = this.SecuUser.CurAccount?.StockAccount;
                request.Flag = true;
                request.OpEntrustWay = '1';
                request.OpStation = this.DhvjnJTJRI;
                request.StartEntrustTime = TradeHelper.GetCurrentDateTimeByTrade("stime");
                request.EntrustDate = TradeHelper.GetCurrentDateTimeByTrade("date");

                // The text is stored against the id before the query goes out. The id is not
                // passed to EntrustQueryAsync.
                hWMjsCy4W6.TryAdd(orderId, $"委托全部查询_价格{entrustBuyPrice}");

                SecuUser.Api.EntrustQueryAsync(request);

                do
                {
                    Thread.Sleep(20);
                } while (A3Kj6pcsQH.Count == 0);

                taskS.SetResult(A3Kj6pcsQH.Take().DataSet.Tables.GetRowCount());

            });

            return taskS.Task;
        }

        /// <summary>
        /// 快速委托
        /// </summary>
        /// <param name="entrustBs"></param>
        async Task QuickTask(char entrustBs)
        {
            string quoteCode = entrustBs=='1'?QuoteCodeBuy:QuoteCodeSell;
            this.RefreshQuoteCode(quoteCode);
            await this.UpdateRefPrice(entrustBs);
            if (IsStockCodeRelation)
            {
                // Only the buy code is refreshed here, for either side.
                RefreshStockCodeBuy();
            }
            // When no stock is selected on that side, focus returns to the code box rather than an
            // input field.
            FocusedElement = entrustBs == '1' ? (SelectedStockBuy == null ? FocusedElement.StockCodeBuy : this.GetBuyEntrustInputElement()) : (SelectedStockSell == null ? FocusedElement.StockCodeSell : this.GetSellEntrustInputElement());
            HandleData("EntrustPat");
        }

        private void OnConvertibleBond()
        {

            foreach (var item in nDJjVjMu7G.GetConsumingEnumerable())
            {
                // The setting is read for each item, so turning it off stops quick orders without
                // ending the loop. Items that arrive while it is off are still consumed and
                // discarded.
                if (SettingService.Read<bool>("CBA_Buy"))
                {
                    try
                    {
                        //CBA快捷委托
                        QuickEntrust(item);
                    }
                    catch (Exception ex)
                    {
                        // A failure on one item is logged, and the loop continues with the next.
                        Bribebex.PBOXFAST.Infrastructure.LogHelper.LogError($"OnConvertibleBond error ==> { ex.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Each check below stops the order silently on failure. A check returns early, so the
        /// shortcut after ProcessEntrust only runs once every rule has passed.
        /// </summary>
        private async Task Handle(char entrustBs)
        {
            if (!this.CanHandle(entrustBs))
            {
                return;
            }

            #region 委托价格

            // Only the buy side re-sends the price/prop change before the amount checks. The
            // result is kept in transmitResultBuy.
            if (entrustBs == '1')
            {
                this.transmitResultBuy = await this.TransmitEntrustPropChange(this.EntrustPriceBuy.Value);
            }

            #endregion

            #region 委托数量

            if (!this.IsEntrustAmountValid(entrustBs))
            {
                return;
            }

            // Lot-size rules depend on the instrument class. Stocks and bonds must be a whole
            // multiple of the amount unit, and funds a whole multiple of the quote unit amount.
            if (this.IsStockOrBond() && !this.IsIntegerMultipleOfAmountUnit(entrustBs))
            {
                return;
            }

            if (this.IsFund() && !this.IsIntegerMultipleOfQuoteUnitAmount(entrustBs))
            {
                return;
            }

            #endregion

            #region 委托金额

            if (!this.IsEntrustMoneyValid(entrustBs))
            {
                return;
            }

            #endregion

            #region 买入卖出数量联动

            if (this.IsAmountLinkageEnabled())
            {
                if (this.CheckAmountLinkage(entrustBs) == false)
                {
                    return;
                }
            }

            // When the sides are linked, submitting one side resets the opposite side's amount to
            // 0.
            if (entrustBs == '1' && this.IsSellRelation)
            {
                EntrustAmountSell = 0;
            }

            if (entrustBs == '2' && this.IsBuyRelation)
            {
                EntrustAmountBuy = 0;
            }

            #endregion

            // Error state is reset just before processing, so messages from an earlier attempt do
            // not carry into this order.
            this.HasError = false;
            this.errorMessages = new List<string>();

            this.ProcessEntrust(entrustBs);
            
            if (SettingService.Read<bool>("ShortcutEnabled"))
            {
                // The shortcut key follows the side: '1' maps to BuyOrder, anything else to
                // SellOrder.
                IShortcut shortcut = new Shortcut { Key = entrustBs == '1' ? "BuyOrder" : "SellOrder" };
                await HandleShortcut(shortcut);
            }
        }

    }
}
