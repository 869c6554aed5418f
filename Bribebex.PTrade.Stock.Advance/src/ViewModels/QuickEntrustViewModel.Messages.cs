/*
 * Part of the quick entrust panel. It picks and loads default entrust properties for the buy and
 * sell sides, and reacts to code or property changes by checking the entrust or querying the
 * amount available. Entrust pushes from ordinary and margin accounts are put into the shared
 * _entrustQueue, with margin records first converted to the ordinary shape. ProcessEntrustQueue
 * and ProcessQuoteQueue each loop over a queue's consuming enumerable, handling each item and
 * logging any failure, so one bad item does not end the loop. A credit login sets up the credit
 * entrust path on the UI thread.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Bribebex.TradeApi;
using Bribebex.Core;
using Bribebex.WPF.Core;
using QUABERIX.Core;
using QUABERIX.Common.Models;
using TORREBEX.Plus;
using System.Windows;
using QUABERIX.Component.Quote;
using System.Timers;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 快速委托面板
    /// </summary>
    public partial class QuickEntrustViewModel : ToolPlugin
    {
        #region 委托属性

        /// <summary>
        /// 根据交易所和证券类别取默认委托属性
        /// </summary>
        private string GetEntrustProp(string exchangeType, string stockType)
        {
            string entrustProp;
            // Non-market stocks get one fixed property. The market path below also refreshes
            // IsRegistration as a side effect, so that flag only changes when this branch runs.
            if (!TradeHelper.GetIsMarketEntrust(stockType, exchangeType, SecuUser.NodeType))
            {
                entrustProp = StringTable.Get(31488);
            }
            else
            {
                IsRegistration = SpecialRightHelper.GetRightByIndex(4, StringTable.Get(32888));
                // The registration right picks the starting default. The exchange check runs
                // before the stock-type check, so when both match, the exchange override wins.
                entrustProp = IsRegistration ? StringTable.Get(60918) : StringTable.Get(60908);
                if (exchangeType == StringTable.Get(33356))
                {
                    entrustProp = StringTable.Get(60932);
                }
                else if (stockType == StringTable.Get(39864) || stockType == StringTable.Get(60030))
                {
                    entrustProp = StringTable.Get(60918);
                }
            }
            return entrustProp;
        }

        /// <summary>
        /// 加载买入委托属性
        /// </summary>
        private void LoadEntrustPropsBuy()
        {
            EntrustPropsBuy = GetEntrustProps(ExchangeTypeBuy, StockTypeBuy).GoObservableCollection();
            // Selecting index 0 assumes GetEntrustProps returned at least one entry for this
            // exchange and stock type.
            EntrustPropBuy = EntrustPropsBuy[0];
        }

        /// <summary>
        /// 加载卖出委托属性
        /// </summary>
        private void LoadEntrustPropsSell()
        {
            EntrustPropsSell = GetEntrustProps(ExchangeTypeSell, StockTypeSell).GoObservableCollection();
            // Same rule as the buy side: the first property in the reloaded list becomes the
            // selection.
            EntrustPropSell = EntrustPropsSell[0];
        }

        #endregion

        #region 数据转换

        /// <summary>
        /// 信用委托信息转为普通委托信息
        /// </summary>
        private EntrustQryResponse ToEntrustQryResponse(MarginEntrustQryResponse entrust)
        {
            // Copies each listed field one by one, so margin pushes can go through the same queue
            // and handler as ordinary ones. Any property not listed here keeps its default value.
            return new EntrustQryResponse
            {
                RequestId = entrust.RequestId,
                ExchangeType = entrust.ExchangeType,
                FundAccount = entrust.FundAccount,
                StockAccount = entrust.StockAccount,
                StockCode = entrust.StockCode,
                EntrustBS = entrust.EntrustBS,
                BusinessPrice = entrust.BusinessPrice,
                BusinessAmount = entrust.BusinessAmount,
                EntrustNo = entrust.EntrustNo,
                StockName = entrust.StockName,
                ReportNo = entrust.ReportNo,
                EntrustProp = entrust.EntrustProp,
                OrderId = entrust.OrderId,
                OrigOrderId = entrust.OrigOrderId,
                BatchNo = entrust.BatchNo,
                CancelInfo = entrust.CancelInfo,
                EntrustAmount = entrust.EntrustAmount,
                EntrustDate = entrust.EntrustDate,
                EntrustPrice = entrust.EntrustPrice,
                EntrustStatus = entrust.EntrustStatus,
                EntrustTime = entrust.EntrustTime,
                EntrustType = entrust.EntrustType,
                InitDate = entrust.InitDate,
                ReportTime = entrust.ReportTime,
                WithdrawAmount = entrust.WithdrawAmount,
                BusinessBalance = entrust.BusinessBalance,
                StockType = entrust.StockType,
                ClientName = entrust.ClientName,
                CancelFlag = entrust.CancelFlag,
                AccountCode = entrust.AccountCode,
                AssetNo = entrust.AssetNo
            };
        }

        /// <summary>
        /// 读取选择模式设置
        /// </summary>
        private SelectMode GetSelectMode()
        {
            try
            {
                // The cast does not check that the value is a defined enum member. For example, a
                // stored "7" yields (SelectMode)7 even if no member has that value.
                return (SelectMode)int.Parse(SettingService.Read<string>(StringTable.Get(93930)));
            }
            catch (Exception ex)
            {
                // A missing or non-numeric setting makes int.Parse throw. It is logged here and
                // the panel falls back to SelectMode.Default.
                LogHelper.LogException(ex, null);
                return SelectMode.Default;
            }
        }

        #endregion

        #region 买卖变化

        private void OnBuyCodeChanged()
        {
            // The buy side passes '1' and the sell side passes '2' to the shared CheckEntrust and
            // QueryEnableAmount.
            CheckEntrust('1');
        }

        private void OnEntrustPropBuyChanged()
        {
            // Skips the query when there is no selection or the selected key is empty.
            if (EntrustPropBuy != null && !string.IsNullOrEmpty(EntrustPropBuy.Key))
            {
                QueryEnableAmount('1');
            }
        }

        private void OnSellCodeChanged()
        {
            CheckEntrust('2');
        }

        private void OnEntrustPropSellChanged()
        {
            if (EntrustPropSell != null && !string.IsNullOrEmpty(EntrustPropSell.Key))
            {
                QueryEnableAmount('2');
            }
        }

        #endregion

        #region 消息处理

        private void OnSecuEntrustUpdate(SecuEntrustUpdateMessage message)
        {
            // Only enqueues, so the push source never waits on the handling done in
            // ProcessEntrustQueue.
            _entrustQueue.Add(message.EntrustInfo);
        }

        private void OnMarginEntrustUpdate(MarginEntrustUpdateMessage message)
        {
            // Margin pushes are converted first so the queue holds one element type.
            EntrustQryResponse entrust = ToEntrustQryResponse(message.EntrustInfo);
            _entrustQueue.Add(entrust);
        }

        private void OnUserLogin(UserLoginMessage message)
        {
            if (message.UserType == UserType.Credit)
            {
                // The flag, entrust way and op station are set on the calling thread before the
                // UI-thread work that may depend on them.
                IsCrdtLogined = true;
                _creditEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, CreUser);
                _creditOpStation = GetOpStation(CreUser);
                Execute.OnUIThread(() =>
                {
                    InitializeCreditEntrust();
                    // The null-conditional call skips the group update when DefaultQueryPlugins is
                    // not set.
                    DefaultQueryPlugins?.UpdateGroup(159);
                });
            }
        }

        /// <summary>
        /// 处理委托推送队列
        /// </summary>
        private void ProcessEntrustQueue()
        {
            // Each item is taken from _entrustQueue once, in the order it was added.
            foreach (EntrustQryResponse entrust in _entrustQueue.GetConsumingEnumerable())
            {
                try
                {
                    // The check on Enabled means _refreshTimer is started at most once per stretch of
                    // being disabled, and only by a push whose code and exchange both match the
                    // current buy or sell stock.
                    if (!_refreshTimer.Enabled)
                    {
                        if (entrust.StockCode == StockCodeBuy && entrust.ExchangeType == ExchangeTypeBuy
                            || entrust.StockCode == StockCodeSell && entrust.ExchangeType == ExchangeTypeSell)
                        {
                            // This loop only starts the timer; nothing here stops it.
                            _refreshTimer.Start();
                        }
                    }
                    // Every push is handled, matching or not; the match above only decides whether
                    // _refreshTimer starts.
                    IntelligentInfoHandlerByEntrustQry_bak(entrust);
                }
                catch (Exception ex)
                {
                    // Errors are logged per item so the loop keeps draining the queue.
                    LogHelper.LogError(string.Format(StringTable.Get(95516), ex.Message), null);
                }
            }
        }

        /// <summary>
        /// 处理行情推送队列
        /// </summary>
        private void ProcessQuoteQueue()
        {
            foreach (QuoteSnapshot snapshot in _quoteQueue.GetConsumingEnumerable())
            {
                // The setting is read again for each snapshot, so turning it on or off takes
                // effect at the next snapshot. While it is off, snapshots are still removed from
                // the queue and dropped.
                if (SettingService.Read<bool>(StringTable.Get(61466)))
                {
                    try
                    {
                        // A failure in OnSnapshotChanged is logged and the loop moves on to the
                        // next snapshot.
                        OnSnapshotChanged(snapshot);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format(StringTable.Get(95584), ex.Message), null);
                    }
                }
            }
        }

        #endregion

    }
}
