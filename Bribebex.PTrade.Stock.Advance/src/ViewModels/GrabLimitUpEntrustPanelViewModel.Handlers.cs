/*
 * Event handlers for a limit-up grab entrust panel, using side codes '1' and '2' with shared
 * helpers. Normal-account and margin-account entrust reports are pushed onto _consumerQueue.
 * GetLimitUpDown drains that queue on a consuming loop and starts _queryTimer when a report
 * matches the panel's buy or sell code and exchange. NormalAccountHandler then runs
 * QuoteCodeSelected for side '1' and then side '2', and stops the timer afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using DevExpress.Xpf.Grid;
using QUABERIX.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Timers;
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class GrabLimitUpEntrustPanelViewModel : ToolPlugin
    {
        /// <summary>
        /// Replaces any earlier propNames with a new list of five fixed entries in this order.
        /// </summary>
        private void CreatePropNameArray()
        {
            propNames = new List<string>();
            propNames.Add("限价委托");
            propNames.Add("FOK");
            propNames.Add("FAK");
            propNames.Add("本方最优");
            propNames.Add("对方最优");
        }


        //买卖可用数量查询

        void UseCreditChangedExec()
        {
            // Runs only when a buy entrust property is already set, and passes side '1'.
            if (!string.IsNullOrEmpty(EntrustPropBuy))
            {
                EntrustPropSellChangedExec('1');
            }
        }

        /// <summary>自动抢板：依次处理买、卖方向，结束后停止定时器</summary>
        async void NormalAccountHandler()
        {
            try
            {
                // The two sides are awaited in sequence, so side '2' starts only after side '1'
                // completes. An exception in side '1' skips side '2', but the finally block still
                // runs.
                await QuoteCodeSelected('1');
                await QuoteCodeSelected('2');
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("自动抢板时发生异常{0}", ex.Message));
            }
            finally
            {
                // Stopping the timer here lets GetLimitUpDown start it again on the next matching
                // report, because it only starts a disabled timer.
                _queryTimer.Stop();
            }
        }

        void SetEntrustOnceFinished()
        {
            SetEntrustOnceFinished('1');
        }

        void TradeTypeChangedExec()
        {
            if (!string.IsNullOrEmpty(EntrustPropSell))
            {
                EntrustPropSellChangedExec('2');
            }
        }

        void ExecCancelWithdrawRequest()
        {
            SetEntrustOnceFinished('2');
        }
        void InstrStatusResponseExec(SecuEntrustUpdateMessage model)
        {
            // Normal-account reports are queued as they are, while margin reports are converted
            // first in LoanEntrustResponseExec.
            _consumerQueue.Add(model.EntrustInfo);
        }

        /// <summary>
        /// 信用账户-两融找券下单委托回报
        /// </summary>
        /// <param name="model"></param>
        void LoanEntrustResponseExec(MarginEntrustUpdateMessage model)
        {
            EntrustQryResponse entrust = Convert(model.EntrustInfo);
            _consumerQueue.Add(entrust);
        }

        /// <summary>
        /// 逐条处理委托回报，与当前抢板面板的买卖代码匹配时启动自动抢板定时器
        /// </summary>
        void GetLimitUpDown()
        {
            // Blocks on the collection, so this loop only ends after CompleteAdding is called on
            // _consumerQueue. It must run on its own thread, not the UI thread.
            foreach (EntrustQryResponse item in _consumerQueue.GetConsumingEnumerable())
            {
                try
                {
                    // While the timer is running, matching reports are consumed without effect.
                    if (!_queryTimer.Enabled)
                    {
                        // Code and exchange type must both match the same side. A report whose
                        // code matches the buy side but whose exchange matches the sell side does
                        // not start the timer.
                        if ((item.StockCode == StockCodeBuy && item.ExchangeType == ExchangeTypeBuy)
                        || (item.StockCode == StockCodeSell && item.ExchangeType == ExchangeTypeSell))
                        {
                            _queryTimer.Start();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged per item, so the loop keeps consuming later reports.
                    LogHelper.LogError(string.Format("获取涨停板,调用GetLimitUpDown时发生异常{0}", ex.Message));
                }
            }
        }

        void Stock1ChangedExec()
        {
            EntrustPropsBuy = EntrustPropConfigs(ExchangeTypeBuy, StockTypeBuy).GoObservableCollection();
            // Takes the first configured property as the default, which assumes the list has at
            // least one entry.
            EntrustPropBuy = EntrustPropsBuy[0].Key;
        }

        void Stock2ChangedExec()
        {
            EntrustPropsSell = EntrustPropConfigs(ExchangeTypeSell, StockTypeSell).GoObservableCollection();
            EntrustPropSell = EntrustPropsSell[0].Key;
        }

        private async Task<bool> ShortcutExec(IShortcut shortcut)
        {
            // The delay makes the method yield before it checks the shortcut.
            await Task.Delay(1);
            bool handled = false;
            if (!handled && shortcut.Value == "shortcut_value")
            {
                MoveFocusUp(shortcut);
                handled = true;
            }
            return handled;
        }

        async void InitAccountExec()
        {
            User = SelectedUser;
            IsSupportSplit = UseCredit ? IsSupportCreditEntrustSplit : IsSupportCreditEntrustSplit;
            // Each side is requeried only when HasInputConfirm returns true for it, with the buy
            // side '1' first.
            if (HasInputConfirm('1'))
            {
                await QuoteCodeSelected('1');
            }
            if (HasInputConfirm('2'))
            {
                await QuoteCodeSelected('2');
            }
        }
    }
}
