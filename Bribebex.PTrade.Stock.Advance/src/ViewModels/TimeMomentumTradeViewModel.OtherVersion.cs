// Left out (named in the README): members of other versions of the time-momentum screen, moved
// out of its pieces. Their jobs are done by this version's members (start: StartTrade; batch add:
// EntrustAlgorithmImport; stock selection: EntrustAlgorithmAdd), and they are written against
// classes and fields no file holds (a futures program's contract query and order query with
// its SendType report codes, a batch-adding dialog, about thirty run-time fields of its trade
// model, a margin input confirmation with rate-scope lists, a start-time timer).
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class TimeMomentumTradeViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
    
        /// <summary>
        /// 股票选中
        /// </summary>
        private async void Selected()
        {
            LogHelper.LogInfo(string.Format("选中股票：{0}", this.SelectedStock != null ? this.SelectedStock.ProdCode : "null"), logPath);
            this.QueryPosition.SelectedStock = this.SelectedStock;
        }

        /// <summary>
        /// 启动
        /// </summary>
        private async Task Start()
        {
            LogHelper.LogInfo("开始执行交易", "状态转换交易");
            #region 参数设置的验证
            // Starting is refused without factors, because Add derives TickLength from them and
            // the strategy cannot run.
            if (TimeMomentumFactors == null || TimeMomentumFactors.Count == 0)
            {
                LogHelper.LogInfo("策略因子未设置", "状态转换交易");
                WPF.Core.MessageBox.Info("策略因子未设置！", "提示");
                return;
            }
            #endregion
            #region 策略验证
            // Only checked rows are started, so an empty selection is refused before any order
            // query is made.
            if (TimeMomentumEntrustInfos.Where(kv => kv.IsChecked).Count() == 0)
            {
                LogHelper.LogInfo("都未选择要交易的策略", "状态转换交易");
                WPF.Core.MessageBox.Info("请选中要交易的策略，再进行操作！", "提示");
                return;
            }
            #endregion
            // The flag is set before the order query so that the early-failure Stop calls below
            // clear it again.
            YU0KHJ2uME = true;
            #region 拉取当日委托信息
            var qsData = (await QueryStockEntrust.QueryStockOrder());
            if (qsData.ErrorMessage != null)
            {
                // Only this exact timeout text triggers a stop, wait and retry. Any other error
                // stops every checked row and aborts the start.
                if (qsData.ErrorMessage == "初始化mqtrade收到start导查询stock order time_out")//等Mqtrade初始化好，才能重新交易
                {
                    Stop();
                    await Task.Delay(3000);
                    // Retries once MQTrade has had time to initialise. The call is not awaited and
                    // there is no return after it, so execution falls through to the item loop
                    // with the failed qsData.
                    Start();
                }
                else
                {
                    Stop();
                    return;
                }
            }
            #endregion
            #region 交易数据更新
            foreach (var item in qsData.Items)
            {
                TimeMomentumEntrustInfo timeMomentumEntrustInfo = null;
                // Keys are built as market code followed by stock code, while Add and BatchAdd key
                // the dictionary by StockCode alone. A report only updates a row whose StockCode
                // already equals that concatenation.
                var key = item.MarketCode.ToString() + item.StockCode.ToString();
                if (O96K5v7wqf.TryGetValue(key, out timeMomentumEntrustInfo))
                {
                    // Only reports with EntrustType 1 change the per-row totals.
                    if (item.EntrustType == 1)
                    {
                        switch (item.SendType)
                        {
                            #region 回报状态=成交、部分成交
                            case 10:
                                // Deal amounts accumulate across all reports for the day, and the
                                // price keeps the last report seen. MatchDealAmt is reset to 0
                                // further down for every checked row, so these values do not
                                // survive a start.
                                timeMomentumEntrustInfo.MatchDealAmt += item.TransactionBalance;//成交数量
                                timeMomentumEntrustInfo.MatchDealPrice = item.OperatePrice;//成交价格
                                break;
                            #endregion
                            #region 回报状态=拒绝
                            // Rejected reports are deliberately ignored and do not mark the row as
                            // cancelled.
                            case 6:
                                break;
                            #endregion
                                #region 回报状态=已撤、部成已撤、废单、错单
                            case 5:
                            case 15:
                            case 11:
                            case 16:
                                timeMomentumEntrustInfo.IsCancelled = true;//已撤
                                break;
                            #endregion
                        }
                    }
                }
            }
            #endregion
            #region 启动实时订阅报价
            // Every run-time field of a checked row is reset so that ticks, signals and order
            // state from a previous run do not carry over.
            foreach (var item in TimeMomentumEntrustInfos)
            {
                if (item.IsChecked)
                {
                    item.TimeMomentumTradeTypes = "";
                    item.TimeSharings = "";
                    item.ConditionalIssue = "";
                    item.RecentFivePrices = "";
                    item.ClosePrice = "--";
                    item.Duration = "--";
                    item.TimeMomentumEntrustInfos.Clear();
                    item.TimeMomentumTicks.Clear();
                    #region 委托初始化
                    item.EntrustStatus = "";
                    item.ErrorMsg = "";
                    // Order parameters are copied from the panel again on each start, overwriting
                    // any per-row values set at add time, including batch overrides.
                    item.PriceProp = PriceProp;
                    item.PriceOffset = PriceOffset;
                    item.EntrustBalance = EntrustBalance;
                    #endregion

                    #region 初始化标志

                    item.StopBosHappen = false;
                    item.StopBosTrackingLow = 0;
                    item.ConditionalOrderTime = DateTime.MinValue;
                    item.FirstReceiveTime = DateTime.MinValue;
                    item.FirstStopBosHappen = false;
                    item.FirstTrackingLow = 0;
                    item.IsNotSgin = true;
                    item.IsSgin = false;
                    item.IsReentry = false;
                    item.ReentryOpenPrice = 0;
                    item.ReentrySig = false;
                    #endregion
                    #region 交易初始化
                    item.IsCancelled = false;
                    item.MatchDealAmt = 0;
                    item.MatchDealPrice = 0;
                    item.EotFlag = false;
                    #endregion
                    #region N日收盘价和N日最高价
                    if (IsCompareNClosePrice || IsCompareNHighPrice)
                    {
                        var flag = item.CalHisPrice(CompareNClosePriceDays, CompareNHighPriceDays);
                        if (!flag)
                        {
                            item.Status = TimeMomentumStatus.Wrong;
                            Bribebex.WPF.Core.MessageBox.Show(string.Format("计算{0}N日收盘价和N日最高价出错", item.StockCode));
                            // A row whose history lookup failed keeps IsChecked true and Status
                            // Wrong and is not subscribed, so Delete and the blacklist dialog stay
                            // blocked until it is unchecked.
                            continue;
                        }
                    }
                    else
                    {
                        item.ClosePrice = "--";
                        item.Duration = "--";
                        item.CompareNClosePrice = 0;
                        item.CompareNHighPrice = 0;
                    }
                    #endregion

                    item.Sw_Condition = "";
                    item.Sw_Point = "";
                    item.Sw_Price = "";
                    item.Sw_TradeAction = "";
                    item.Status = TimeMomentumStatus.Start;
                    // Unchecking after subscribing is what lets Delete and the blacklist dialog
                    // run again, since both refuse while any row is checked. Stop cancels every
                    // row in Start status, checked or not.
                    item.IsChecked = false;
                    QuoteHelper.SubscribeSnapshot(item.StockCode, item.MarketCode, OnSnapshotHandle, MockMode.SnapshotReal, this);
                    item.LogInfo("开启报价订阅", logPath);
                }
            }
            #endregion
            #region 启动监听
            if (IsTimer)
            {
                // Timer interval is the milliseconds left until StopTime; e.g. StopTime 15:00:00
                // and now 14:30:00 gives 1,800,000. If StopTime is already past, the value is zero
                // or negative, and System.Timers.Timer rejects an interval that is not greater
                // than zero.
                cDrKDUNVwB.Interval = (StopTime - DateTime.Now).TotalSeconds * 1000;
                cDrKDUNVwB.Start();
            }
            #endregion

        }

        /// <summary>
        /// 批量添加
        /// </summary>
        private async void BatchAdd()
        {
            LogHelper.LogInfo("批量添加策略", logPath);
            var viewModel = new TimeMomentumBatchAddingViewModel();
            viewModel.TimeMomentumFactors = TimeMomentumFactors;
            viewModel.PriceProp = this.PriceProp;
            viewModel.PriceOffset = this.PriceOffset;
            viewModel.EntrustBalance = this.EntrustBalance;
            this.WindowManager.ShowDialog(viewModel, null, true);
            if (viewModel.DialogResult == true)
            {
                foreach (var item in viewModel.DataList)
                {
                    TimeMomentumEntrustInfo TimeMomentumEntrustInfo = null;
                    // Duplicates are skipped one at a time, and each duplicate shows its own
                    // message box.
                    if (O96K5v7wqf.ContainsKey(item.StockCode))
                    {
                        Bribebex.WPF.Core.MessageBox.Info("当前产品已存在，不能重复添加！", "提示");
                        continue;
                    }
                    var response = await YJApi.TradeApi.QryContractInfoByProdCodeAsync(new SharpPlus.DataModel.ProdCode
                    {
                        prod_code = item.StockCode
                    });
                    // Codes the contract query does not resolve are skipped silently. Only the
                    // first returned item is used.
                    if (response != null && response.ErrorCode == "0")
                    {
                        TimeMomentumEntrustInfo = new TimeMomentumEntrustInfo();
                        // A value of zero, or Handicap.Many for the price type, in the batch row
                        // means "use the panel default".
                        TimeMomentumEntrustInfo.PriceOffset = item.PriceOffset == 0 ? PriceOffset : item.PriceOffset;
                        TimeMomentumEntrustInfo.StockCode = item.StockCode;
                        TimeMomentumEntrustInfo.StockName = response.Items[0].prod_name;
                        TimeMomentumEntrustInfo.MarketCode = Convert.ToInt32(response.Items[0].market_code);
                        TimeMomentumEntrustInfo.EntrustBalance = item.EntrustAmount == 0 ? EntrustBalance : item.EntrustAmount;
                        TimeMomentumEntrustInfo.TickLength = item.TickLength;
                        TimeMomentumEntrustInfo.ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(response.Items[0].market_code);
                        TimeMomentumEntrustInfo.Status = TimeMomentumStatus.Stop;
                        TimeMomentumEntrustInfo.StockType = response.Items[0].prod_type;
                        TimeMomentumEntrustInfo.PriceProp = item.PriceProp == Handicap.Many ? PriceProp : item.PriceProp;
                        TimeMomentumEntrustInfo.IsChecked = true;
                        //添加风险状况
                        if (WNaKQqvBdp.ContainsKey(TimeMomentumEntrustInfo.StockCode))
                        {
                            TimeMomentumEntrustInfo.RiskStatus = TimeMomentumRiskStatus.Black;
                        }
                    }
                    if (TimeMomentumEntrustInfo == null)
                    {
                        continue;
                    }
                    TimeMomentumEntrustInfos.Add(TimeMomentumEntrustInfo);
                    // TryAdd keeps the first row if a code is repeated within the same batch, but
                    // the list above has already received a second row for it.
                    O96K5v7wqf.TryAdd(TimeMomentumEntrustInfo.StockCode, TimeMomentumEntrustInfo);
                }
            }
        }
    
        private async Task<Reply<InputConfirmResponse>> GetRegisterConfirmResponse(string stockCode, string exchangeType = "")
        {
            if (this.MvAKecT4uj == null)
            {
                this.MvAKecT4uj = await TradeHelper.GetMarginInputConfirmAsync(this.SecuUser as CreUser);
            }
            stockCode = QuoteHelper.GetFullStockCode(stockCode);
            List<RateNumScopeSet> ratenumScopeList = new List<RateNumScopeSet>();
            // One scope is picked by the last character of the full stock code, and a second is
            // picked by a char that is compared to StkKind.
            ratenumScopeList.Add(this.MvAKecT4uj.StkScopeList.FirstOrDefault(a => a.StkKind.Equals(stockCode.Last().ToString())));
            ratenumScopeList.Add(this.MvAKecT4uj.StkScopeList.FirstOrDefault(a => a.StkKind.Equals((char)2)));
            string inputtingStockType = TradeHelper.GetInputtingStockType(stockCode, exchangeType);
            // This overwrites the shared cached response. Later calls filter an already-filtered
            // list and see an already-replaced CreditInputProp until ResetResponse clears the
            // cache.
            this.MvAKecT4uj.StkScopeList = ratenumScopeList;
            this.MvAKecT4uj.CreditInputProp = this.MvAKecT4uj.CreditInputProp.Replace("x", inputtingStockType);
            return new Reply<InputConfirmResponse>(ErrorCode.Success, string.Empty, this.MvAKecT4uj);
        }
    
        /// <summary>
        /// 刷新时间动量报价信息,单价、现手、买卖价差等等
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RecvSendQuote(QuoteMonitorMessage item)
        {
            RefreshQuote(item);
        }
    
        public async Task EntrustAlgorithmAllGo(object status)
        {
            LogHelper.LogInfo(LogConsts.ClickButtonSubscribe, "实时时间动量下单(全部开启)");
            IsIdle = false;
            // The switching runs off the UI thread; IsIdle stays false until it ends, and an
            // exception would leave it false.
            await Task.Run(SwitchAllEntrusts);
            IsIdle = true;
        }
    
        /// <summary>
        /// 启动时间示警计时器
        /// </summary>
        private async void CheckStartTimeAsync()
        {
            // Positive once the start time has passed today; only the date-free time of day is
            // compared.
            double milliseconds = (DateTime.Now.TimeOfDay - StartTime.TimeOfDay).TotalMilliseconds;
            // Fires only in the first three seconds after the start time, so a tick that comes
            // later, or a start time already past, never starts the strategy.
            if(milliseconds < 0 || milliseconds >= 3000)
            {
                return;
            }
            // The timer stops before the await, so a tick during the awaited call cannot start the
            // strategy again.
            StartTimeTimer.Stop();
            await StopTimingAndClearDataAsync();
            LogHelper.LogInfo("时间动量", "策略已发送启动指令。");
        }
    }
}
