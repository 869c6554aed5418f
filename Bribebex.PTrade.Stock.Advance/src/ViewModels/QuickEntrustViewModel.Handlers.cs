/*
 * Handles the quick-entry order panel's events and setup for the buy and sell sides. Successful
 * order replies store the last order number, which IntelligentInfoHandlerByIntel later uses to
 * copy that order's filled amount from the trade data into the opposite side's amount. Focus
 * changes snapshot the current price or amount. The price and amount handlers compare against
 * those snapshots to set per-side confirmed flags, which these handlers only ever set to true.
 * Other members build the query tab groups, the order-type and sound lists, and the thread-pool
 * tasks that run shortcut-driven orders through QuickOpearation.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using TORREBEXEnums = Bribebex.PBOXFAST.Infrastructure.TORREBEXEnums;
using MessageBox = Bribebex.WPF.Core.MessageBox;

#endregion

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class QuickEntrustViewModel : ToolPlugin
    {
        #region

        /// <summary>
        /// 委托成功后回调
        /// </summary>
        /// <param name="reply">The reply.</param>
        private void OnEntrustSucceed(Reply reply)
        {
            // Batch and single replies carry the order number in different shapes; the type test
            // picks which one to read.
            if (reply is Reply<BatchEntrustResponse>)
            {
                var batchReply = reply as Reply<BatchEntrustResponse>;
                // The number is stored only when exactly one order in the batch succeeded. With
                // zero or several successes _lastEntrustNo keeps its previous value, so the fill
                // follow-up in IntelligentInfoHandlerByIntel still refers to the earlier order.
                if (batchReply.Response.SuccessNum == 1)
                {
                    _lastEntrustNo = batchReply.Response.Responses[0].EntrustNo;
                }
            }
            else
            {
                // Any reply that is not a batch reply is read as a single-order reply.
                var replyEntrust = reply as Reply<EntrustResponse>;
                _lastEntrustNo = replyEntrust.Response.EntrustNo;
            }
        }

        #endregion
        #region

        /// <summary>
        /// 委托成功后，用户自定义逻辑回调
        /// </summary>
        /// <param name="reply">The reply.</param>
        private void EntrustSucceedCallBack(Reply reply)
        {
            if (reply is Reply<BatchEntrustResponse>)
            {
                var batchReply = reply as Reply<BatchEntrustResponse>;
                // A batch with exactly one success is shown like a single order, with its
                // formatted number. Otherwise only the count is shown: SuccessNum 3 gives a
                // message with 3 and no order numbers.
                if (batchReply.Response.SuccessNum == 1)
                {
                    MessageBox.Success(
                        string.Format("委托成功\n委托编号：{0}", GetEntrustNoView(batchReply.Response.Responses[0].EntrustNo)),
                        "委托成功");
                }
                else
                {
                    MessageBox.Success(string.Format("批量委托成功{0}个", batchReply.Response.SuccessNum), "委托成功");
                }
            }
            else
            {
                // Non-batch replies are cast directly, as in OnEntrustSucceed, and shown with the
                // number formatted by GetEntrustNoView.
                var entrustReply = ((Reply<EntrustResponse>) reply).Response;
                MessageBox.Success(
                    string.Format("委托成功\n委托编号：{0}", GetEntrustNoView(entrustReply.EntrustNo)),
                    "委托成功");
            }
        }

        #endregion

        #region

        /// <summary>
        /// Ons the Focus Changed
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnFocusChanged(string propertyName)
        {
            // Maps the bound field name that gained focus to a panel and element. For price and
            // amount fields it also snapshots the current value into the matching confirm field,
            // which the price and amount handlers below compare against. Unknown names change
            // nothing.
            switch (propertyName)
            {
                case "StockCodeBuy": //买证券代码
                    // Code fields switch only the panel; the focused element and the snapshots
                    // stay as they were.
                    FocusedPanel = FocusedPanel.BuyPanel;
                    break;
                case "QuickEntrustBuyView": //买委托价格
                    // Example: if the buy price is 10.50 when the field gains focus,
                    // _buyConfirmPrice becomes 10.50. A later PriceIntelligentInfoHandler('1')
                    // marks the price confirmed only once EntrustPriceBuy differs from 10.50.
                    _buyConfirmPrice = EntrustPriceBuy;
                    FocusedElement = FocusedElement.EntrustPriceBuy;
                    FocusedPanel = FocusedPanel.BuyPanel;
                    break;
                case "EntrustAmountBuy": //买委托量
                    _buyConfirmAmount = EntrustAmountBuy;
                    FocusedElement = FocusedElement.EntrustAmountBuy;
                    FocusedPanel = FocusedPanel.BuyPanel;
                    break;
                case "StockCodeSell": //卖证券代码
                    FocusedPanel = FocusedPanel.SellPanel;
                    break;
                case "QuickEntrustSellView": //卖委托价格
                    _sellConfirmPrice = EntrustPriceSell;
                    FocusedElement = FocusedElement.EntrustPriceSell;
                    FocusedPanel = FocusedPanel.SellPanel;
                    break;
                case "EntrustAmountSell": //卖委托量
                    _sellConfirmAmount = EntrustAmountSell;
                    FocusedElement = FocusedElement.EntrustAmountSell;
                    FocusedPanel = FocusedPanel.SellPanel;
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Settings the execute.
        /// </summary>
        private void SettingExecute()
        {
            var settingViewModel = new QuickEntrustSettingViewModel();
            settingViewModel.UpdateGroup(159);
            var result = WindowManager.ShowDialog(settingViewModel);
            // The shortcut values are reread only when the dialog returns true; a null or false
            // result leaves the current buy and sell shortcut values unchanged.
            if (result != null && (bool) result)
            {
                BuyEntrustShortcutValue =
                    ShortcutService.ShortcutRead(TORREBEXEnums.ShortcutEvent.BuyEntrustShortcut).Value;
                SellEntrustShortcutValue =
                    ShortcutService.ShortcutRead(TORREBEXEnums.ShortcutEvent.SellEntrustShortcut).Value;
            }
        }

        #region

        /// <summary>
        /// 标记委托价格已被点击
        /// </summary>
        /// <param name="entrustBs"></param>
        private void PriceDataSourceChangedHandler(char entrustBs)
        {
            // Any side code other than '1' (the buy code used by BuyStartEntrust) is treated as
            // sell. The flag is set without comparing values, unlike PriceIntelligentInfoHandler.
            if (entrustBs == '1')
            {
                _buyPriceConfirmed = true;
            }
            else
            {
                _sellPriceConfirmed = true;
            }
        }

        #endregion

        #region

        /// <summary>
        /// 委托价格发生变化时标记
        /// </summary>
        /// <param name="entrustBs"></param>
        private void PriceIntelligentInfoHandler(char entrustBs)
        {
            // Sets the side's price-confirmed flag only while it is still false and the current
            // price differs from the snapshot taken in OnFocusChanged; an unchanged price leaves
            // it false. Non-'1' codes go to the sell side.
            if (entrustBs == '1')
            {
                if (!_buyPriceConfirmed)
                {
                    if (_buyConfirmPrice != EntrustPriceBuy)
                    {
                        _buyPriceConfirmed = true;
                    }
                }
            }
            else
            {
                if (!_sellPriceConfirmed)
                {
                    if (_sellConfirmPrice != EntrustPriceSell)
                    {
                        _sellPriceConfirmed = true;
                    }
                }
            }
        }

        #endregion

        #region

        /// <summary>
        /// 标记委托数量已被点击
        /// </summary>
        /// <param name="entrustBs"></param>
        private void DataSourceChangedHandler(char entrustBs)
        {
            // Same unconditional rule as PriceDataSourceChangedHandler, applied to the amount
            // flags.
            if (entrustBs == '1')
            {
                _buyAmountConfirmed = true;
            }
            else
            {
                _sellAmountConfirmed = true;
            }
        }

        #endregion

        #region

        /// <summary>
        /// 委托数量发生变化时标记
        /// </summary>
        /// <param name="entrustBs"></param>
        private void IntelligentInfoHandler(char entrustBs)
        {
            // Mirrors PriceIntelligentInfoHandler for amounts. Example: focus snapshots 100; if
            // EntrustAmountBuy is now 200, _buyAmountConfirmed is set, but if it is still 100 the
            // flag stays false.
            if (entrustBs == '1')
            {
                if (!_buyAmountConfirmed)
                {
                    if (_buyConfirmAmount != EntrustAmountBuy)
                    {
                        _buyAmountConfirmed = true;
                    }
                }
            }
            else
            {
                if (!_sellAmountConfirmed)
                {
                    if (_sellConfirmAmount != EntrustAmountSell)
                    {
                        _sellAmountConfirmed = true;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// 根据最后一笔委托的成交数量填充关联委托数量
        /// </summary>
        private void IntelligentInfoHandlerByIntel()
        {
            // Without an order number stored by OnEntrustSucceed there is nothing to look up.
            if (string.IsNullOrEmpty(_lastEntrustNo))
            {
                return;
            }
            // Order type '0' reads the SecuUser trade data. Every other type reads CreUser's,
            // whose entries must also match _entrustType.
            if (_entrustType != '0')
            {
                MarginEntrustQryResponse marginEntrustQryResponse;
                if (
                    CreUser.TradeData.EntrustDictionary.TryGetValue(_lastEntrustNo,
                        out marginEntrustQryResponse) && marginEntrustQryResponse.EntrustType == _entrustType)
                {
                    // Only an order with a positive filled amount is copied; zero or negative
                    // leaves both amounts untouched.
                    if (marginEntrustQryResponse.BusinessAmount <= 0)
                    {
                        return;
                    }

                    // Relations cross sides: a filled buy ('1') feeds the sell amount, and a
                    // filled sell ('2') feeds the buy amount. Each applies only when that side's
                    // relation is on and its stock code equals the order's. Example: a buy of code
                    // X with 300 filled, IsSellRelation true and StockCodeSell X gives
                    // EntrustAmountSell 300. Returning after the sell match skips the buy check.
                    if (IsSellRelation && StockCodeSell == marginEntrustQryResponse.StockCode && marginEntrustQryResponse.EntrustBS == '1')
                    {
                        EntrustAmountSell = marginEntrustQryResponse.BusinessAmount;

                        return;
                    }

                    if (IsBuyRelation && StockCodeBuy == marginEntrustQryResponse.StockCode && marginEntrustQryResponse.EntrustBS == '2')
                    {
                        EntrustAmountBuy = marginEntrustQryResponse.BusinessAmount;

                    }
                }
            }
            else
            {
                // Unlike the credit path, this lookup does not compare the order's EntrustType
                // with _entrustType.
                EntrustQryResponse entrustQryResponse;
                if (
                    SecuUser.TradeData.EntrustDictionary.TryGetValue(_lastEntrustNo,
                        out entrustQryResponse) && entrustQryResponse.BusinessAmount > 0)
                {
                    if (IsSellRelation && StockCodeSell == entrustQryResponse.StockCode && entrustQryResponse.EntrustBS == '1')
                    {
                        EntrustAmountSell = entrustQryResponse.BusinessAmount;

                        return;
                    }

                    if (IsBuyRelation && StockCodeBuy == entrustQryResponse.StockCode && entrustQryResponse.EntrustBS == '2')
                    {
                        EntrustAmountBuy = entrustQryResponse.BusinessAmount;

                    }
                }
            }
        }

        /// <summary>
        /// 根据委托查询结果填充关联委托数量
        /// </summary>
        /// <param name="entrustQryResponse"></param>
        private void IntelligentInfoHandlerByEntrustQry_bak(EntrustQryResponse entrustQryResponse)
        {
            if (string.IsNullOrEmpty(_lastEntrustNo))
            {
                return;
            }

            // Works on a supplied query row instead of a dictionary lookup. The row must carry the
            // last order number and the current _entrustType; then the same positive-fill and
            // cross-side rules as IntelligentInfoHandlerByIntel apply.
            if (_lastEntrustNo == entrustQryResponse.EntrustNo && _entrustType == entrustQryResponse.EntrustType)
            {
                if (entrustQryResponse.BusinessAmount <= 0)
                {
                    return;
                }

                if (IsSellRelation && StockCodeSell == entrustQryResponse.StockCode && entrustQryResponse.EntrustBS == '1')
                {
                    EntrustAmountSell = entrustQryResponse.BusinessAmount;
                    return;
                }

                if (IsBuyRelation && StockCodeBuy == entrustQryResponse.StockCode && entrustQryResponse.EntrustBS == '2')
                {
                    EntrustAmountBuy = entrustQryResponse.BusinessAmount;
                }
            }
        }

        /// <summary>
        /// 买入委托
        /// </summary>
        private void BuyStartEntrust()
        {
            // '1' is the buy side code, matching EntrustBS in the buy list built by
            // InitializeEntrustType.
            StartEntrust('1');
        }

        /// <summary>
        /// 卖出委托
        /// </summary>
        private void SellStartEntrust()
        {
            // '2' is the sell side code, matching EntrustBS in the sell list.
            StartEntrust('2');
        }

        /// <summary>
        /// Initializes the plugin library.
        /// </summary>
        private void InitializePluginLibrary()
        {
            #region 查询面板
            // Both groups are resolved under the same plugin key. Tabs appear in the order added:
            // the default group gets the cancellable-order, position and order-record tabs, and
            // the deal group gets the filled-order tab.
            DefaultQueryPlugins = (IQueryGroupPanel) IoC.Get<IPlugin>("QueryGroupPanelViewModel");
            DealQueryPlugins = (IQueryGroupPanel) IoC.Get<IPlugin>("QueryGroupPanelViewModel");

            var query = (IQueryPlugin) IoC.Get<IPlugin>("QueryStockEntrustViewModel");
            query.Title = "可撤单";
            query.ShowRefresh = false;
            // Returns true for null input and for a MarginEntrustQryResponse whose EntrustStatus
            // is '9' or '2'. Returns false for an EntrustQryResponse or any other object.
            query.Filter = (o =>
            {
                var data = o;
                if (data != null)
                {
                    if (data is EntrustQryResponse)
                    {
                        return false;
                    }
                    if (data is MarginEntrustQryResponse)
                    {
                        var marginEntrustModel = data as MarginEntrustQryResponse;
                        return marginEntrustModel.EntrustStatus == '9' ||
                               marginEntrustModel.EntrustStatus == '2';
                    }
                    return false;
                }
                return true;
            });
            // Only the cancellable-order and order-record tabs receive TradeMenuId here; the
            // position and filled-order tabs keep whatever value they already hold.
            query.TradeMenuId = this.TradeMenuId;
            this.DefaultQueryPlugins.Panels.Add(query);

            var positionStockQuery = (IQueryPlugin) IoC.Get<IPlugin>("QueryStockPositionViewModel");
            positionStockQuery.Title = "持仓";
            positionStockQuery.ShowRefresh = false;
            this.DefaultQueryPlugins.Panels.Add(positionStockQuery);

            var scrapQuery = (IQueryPlugin) IoC.Get<IPlugin>("EntrustScrapQueryViewModel");
            scrapQuery.Title = "委托";
            scrapQuery.ShowRefresh = false;
            scrapQuery.Filter = (o =>
            {
                var data = o;

                // Returns false for EntrustScrapResponse rows and true for anything else, null
                // included.
                return data is EntrustScrapResponse ? false : true;
            });
            scrapQuery.TradeMenuId = this.TradeMenuId;
            this.DefaultQueryPlugins.Panels.Add(scrapQuery);

            var queryDeal = (IQueryPlugin) IoC.Get<IPlugin>("QueryStockDealViewModel");
            queryDeal.Title = "已成交";
            queryDeal.ShowRefresh = false;
            queryDeal.Filter = (o =>
            {
                var data = o;
                // Same pattern as the record filter: false for DealQryResponse rows, true for
                // anything else, including null.
                return data is DealQryResponse ? false : true;
            });
            this.DealQueryPlugins.Panels.Add(queryDeal);

            #endregion
        }
        /// <summary>
        /// 加载查询面板
        /// </summary>
        private void LoadQueryEvent()
        {
            // Appends four more tabs to the groups assigned in InitializePluginLibrary, so both
            // groups must already be set; each call appends another set. None of these tabs gets a
            // Filter or TradeMenuId.
            var ntEntrustScrapQueryView = (IQueryPlugin) IoC.Get<IPlugin>("EntrustScrapQueryViewModel");
            ntEntrustScrapQueryView.Title = "当日委托";
            ntEntrustScrapQueryView.ShowRefresh = false;
            this.DefaultQueryPlugins.Panels.Add(ntEntrustScrapQueryView);

            var ntPositionQuery = (IQueryPlugin) IoC.Get<IPlugin>("QueryStockPositionViewModel");
            ntPositionQuery.Title = "证券持仓";
            ntPositionQuery.ShowRefresh = false;
            this.DefaultQueryPlugins.Panels.Add(ntPositionQuery);

            var ntFundQuery = (IQueryPlugin) IoC.Get<IPlugin>("QueryStockCapitalViewModel");
            ntFundQuery.Title = "密码资金查询";
            ntFundQuery.ShowRefresh = false;
            this.DefaultQueryPlugins.Panels.Add(ntFundQuery);

            var ntEntrustQuery = (IQueryPlugin) IoC.Get<IPlugin>("SmallStockEntrustQueryViewModel");
            ntEntrustQuery.Title = "当日成交查询";
            ntEntrustQuery.ShowRefresh = false;
            this.DealQueryPlugins.Panels.Add(ntEntrustQuery);
        }
        #region

        /// <summary>
        /// 初始化委托类别
        /// </summary>
        /// <param name="businessType"></param>
        /// <returns></returns>
        private List<EntrustTypeInfo> InitializeEntrustType(char businessType)
        {
            // Side '1' yields the buy list and any other code yields the sell list. With
            // Global.HasCreditRight each list grows from the single ordinary entry (type '0',
            // always first) to four. The same type code carries a different description per side:
            // '6' is 融资买入 on buy and 卖券还款 on sell.
            if (businessType == '1')
            {
                if (Global.HasCreditRight)
                {
                    return new List<EntrustTypeInfo>
                    {
                        new EntrustTypeInfo {EntrustBS = '1', EntrustType = '0', Description = "买入"},
                        new EntrustTypeInfo {EntrustBS = '1', EntrustType = '9', Description = "担保品买入"},
                        new EntrustTypeInfo {EntrustBS = '1', EntrustType = '6', Description = "融资买入"},
                        new EntrustTypeInfo {EntrustBS = '1', EntrustType = '7', Description = "融券买入"}
                    };
                }
                return new List<EntrustTypeInfo>
                {
                    new EntrustTypeInfo {EntrustBS = '1', EntrustType = '0', Description = "买入"}
                };

            }
            if (Global.HasCreditRight)
            {
                return new List<EntrustTypeInfo>
                {
                    new EntrustTypeInfo {EntrustBS = '2', EntrustType = '0', Description = "卖出"},
                    new EntrustTypeInfo {EntrustBS = '2', EntrustType = '9', Description = "担保品卖出"},
                    new EntrustTypeInfo {EntrustBS = '2', EntrustType = '7', Description = "融券卖出"},
                    new EntrustTypeInfo {EntrustBS = '2', EntrustType = '6', Description = "卖券还款"}
                };
            }
            return new List<EntrustTypeInfo>
            {
                new EntrustTypeInfo {EntrustBS = '2', EntrustType = '0', Description = "卖出"}
            };
        }
        #endregion

        #region

        /// <summary>
        /// 初始化声音提示配置
        /// </summary>
        /// <param name="entrustConfirmName"></param>
        /// <param name="entrustMode"></param>
        /// <returns></returns>
        private List<ConfigItem> InitializeSoundNotification(string entrustConfirmName, string entrustMode)
        {
            // GetSoundFilter builds the predicate from the confirm name and the mode; the result
            // keeps the config's order.
            var filter = GetSoundFilter(entrustConfirmName, entrustMode);

            var list = Global.SystemConfig[TORREBEXEnums.ConfigItemKey.SoundKey][
                TORREBEXEnums.ConfigItemKey.SoundItemKey].Items;
            var data = new List<ConfigItem>();
            foreach (var item in list.Where(filter).Select(i => i))
            {
                // Name is assigned on the item object as enumerated from Global.SystemConfig, not
                // on a copy made here. Every item passing the filter is added, renamed or not.
                if (item.Key == TORREBEXEnums.ConfigItemKey.EntrustSucceedSound)
                {
                    item.Name = "委托成功提示";
                }
                data.Add(item);
            }
            return data;
        }
        #endregion

        #region

        /// <summary>
        /// 快捷委托操作
        /// </summary>
        /// <param name="entrustBs"></param>
        /// <returns></returns>
        private Task EntrustOpearation(char entrustBs)
        {
            // The work runs on the thread pool, and the returned task completes after
            // QuickOpearation returns. Both listed modes dispatch identically: buy code to the buy
            // shortcut, sell code to the sell shortcut. Any other mode or side code does nothing.
            return Task.Run(() =>
            {
                switch (QuickEntrustMode)
                {
                    case TORREBEXEnums.EntrustMode.H5q:
                        switch (entrustBs)
                        {
                            case TORREBEX.PluginInterface.TradeDataConst.CrdtEntrustType.买入:
                                QuickOpearation(TORREBEXEnums.ShortcutEvent.BuyEntrustShortcut);
                                break;
                            case TORREBEX.PluginInterface.TradeDataConst.CrdtEntrustType.卖出:
                                QuickOpearation(TORREBEXEnums.ShortcutEvent.SellEntrustShortcut);
                                break;
                        }
                        break;
                    case TORREBEXEnums.EntrustMode.H5q_Level2:
                        switch (entrustBs)
                        {
                            case TORREBEX.PluginInterface.TradeDataConst.CrdtEntrustType.买入:
                                QuickOpearation(TORREBEXEnums.ShortcutEvent.BuyEntrustShortcut);
                                break;
                            case TORREBEX.PluginInterface.TradeDataConst.CrdtEntrustType.卖出:
                                QuickOpearation(TORREBEXEnums.ShortcutEvent.SellEntrustShortcut);
                                break;
                        }
                        break;
                }
            });
        }
        #endregion

        #region

        /// <summary>
        /// 连续委托
        /// </summary>
        /// <param name="inputConfirm"></param>
        /// <param name="entrustBs"></param>
        /// <returns></returns>
        private Task ContinueExecute(char entrustBs, InputConfirmResponse inputConfirm)
        {
            return Task.Run(() =>
            {
                // When _continueEntrustSuccessSound is false the task completes without changing
                // anything.
                if (!_continueEntrustSuccessSound)
                {
                    return;
                }
                switch (entrustBs)
                {
                    case TORREBEX.PluginInterface.TradeDataConst.CrdtEntrustType.买入:
                        // The side's amount flag is set only when the panel price still equals the
                        // confirmed price. Example: 10.50 in the panel and 10.50 in inputConfirm
                        // sets it, while 10.51 leaves it unchanged. The price flags are not
                        // touched here.
                        if (EntrustPriceBuy == inputConfirm.EntrustPrice)
                        {
                            _buyAmountConfirmed = true;
                        }
                        break;
                    case TORREBEX.PluginInterface.TradeDataConst.CrdtEntrustType.卖出:
                        if (EntrustPriceSell == inputConfirm.EntrustPrice)
                        {
                            _sellAmountConfirmed = true;
                        }
                        break;
                }
            });
        }
        #endregion

        /// <summary>
        /// hotkey event
        /// </summary>
        /// <returns></returns>
        private Task TriggerEntrustOpearation(char entrustBs)
        {
            return Task.Run(() =>
            {
                // Unlike EntrustOpearation, this calls QuickOpearation in every mode, not just the
                // two listed; side codes other than buy and sell do nothing.
                switch (entrustBs)
                {
                    case TORREBEX.PluginInterface.TradeDataConst.CrdtEntrustType.买入:
                        // Only in H5q mode is the stock code first copied from the stored confirm
                        // response. H5q_Level2 and other modes keep the code already on the panel.
                        if (QuickEntrustMode == TORREBEXEnums.EntrustMode.H5q)
                        {
                            StockCodeBuy = _buyConfirmResponse.StockCode;
                        }

                        QuickOpearation(TORREBEXEnums.ShortcutEvent.BuyEntrustShortcut);
                        break;
                    case TORREBEX.PluginInterface.TradeDataConst.CrdtEntrustType.卖出:
                        if (QuickEntrustMode == TORREBEXEnums.EntrustMode.H5q)
                        {
                            StockCodeSell = _sellConfirmResponse.StockCode;
                        }
                        QuickOpearation(TORREBEXEnums.ShortcutEvent.SellEntrustShortcut);
                        break;
                }
            });
        }
    }
}
