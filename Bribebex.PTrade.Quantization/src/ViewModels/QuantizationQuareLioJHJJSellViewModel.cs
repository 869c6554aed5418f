/*
 * Shows the account's holdings as a checkable grid, and starts or stops a server-side sell trade
 * built from the "HJ_sell_params" template for the checked stocks. A one-shot timer drives all
 * polling. On each tick, under a lock, it reloads the holdings and their template parameters,
 * queries the template's trade status, and then re-arms itself for 30 seconds later. A refresh
 * request only pulls the next tick forward to 100 ms. Starting writes the checked codes into the
 * template, creates a strategy and then a trade, and keeps the returned trade id, which stopping
 * and status polling both use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// With CreationPolicy.NonShared, MEF builds a fresh instance for each resolution, so every
    /// opened view gets its own timer and trade id.
    /// </summary>
    [Export("QuantizationQuareLioJHJJSellViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuantizationQuareLioJHJJSellViewModel : Plugin
    {
        /// <summary>
        /// Rows match the holdings list by position, not by stock code, and RefreshViewData keeps
        /// that pairing.
        /// </summary>
        public ObservableCollection<QuareLioMonitorJHJJSellData> QuareLioMonitorSellDataInfos { get { return GetValue(() => QuareLioMonitorSellDataInfos); } set { SetValue(() => QuareLioMonitorSellDataInfos, value); } }
        /// <summary>
        /// The timer is one-shot (period -1). Each tick re-arms it through Setcallback, so a new
        /// tick is never scheduled until the previous one has finished.
        /// </summary>
        Timer timer;
        /// <summary>
        /// This lock serialises whole ticks, because the refresh path can re-arm the timer while a
        /// tick is still running.
        /// </summary>
        readonly object tickLock = new object();
        /// <summary>
        /// This flag is false while a trade is being monitored or the status query fails.
        /// OnSettingCommand refuses to open the parameter dialog unless it is true.
        /// </summary>
        public bool IsCanModify { get { return GetValue(() => IsCanModify); } set { SetValue(() => IsCanModify, value); } }

        /// <summary>
        /// This holds the id of the trade created by OnSetMonitor or reported by the status query.
        /// It is cleared once polling finds no open rows left after monitoring ends.
        /// </summary>
        string tradeId;

        public string MonitorState { get { return GetValue(() => MonitorState); } set { SetValue(() => MonitorState, value); } }

        public string MonitorPrompt
        {
            get { return GetValue(() => MonitorPrompt); }
            set { SetValue(() => MonitorPrompt, value); }
        }

        public string TabItemName { get { return GetValue(() => TabItemName) ; } set { SetValue(() => TabItemName , value); } }
        public bool IsSelectedAll { get { return GetValue(() => IsSelectedAll); } set { SetValue(() => IsSelectedAll, value); } }

        public QuantizationQuareLioJHJJSellViewModel()
            : base()
        {
            QuareLioMonitorSellDataInfos = new ObservableCollection<QuareLioMonitorJHJJSellData>();
        }

        /// <summary>
        /// The timer is created only on the first open, so reopening the view does not start a
        /// second polling loop.
        /// </summary>
        public override void OnOpened()
        {
            MonitorState = "正常";
            MonitorPrompt = "";
            TabItemName = "金瀚金睿卖出";
            IsCanModify = false;
            if (timer == null)
            {
                // The timer is created disabled (due time -1), then fired immediately by
                // Setcallback(0), so the first load happens at once.
                timer = new Timer(OntimerTimer, null, -1, -1);
                Setcallback(0);
            }
        }
        /// <summary>
        /// Builds the checked codes and submits them as template parameters, a strategy and a
        /// trade. The API calls run on a worker task so the UI thread is not blocked.
        /// </summary>
        void OnSetMonitor()
        {
            // The IsIdle guard is shared with RefreshViewData, so this method and a holdings
            // reload never build from the grid at the same time.
            if (!IsIdle)
                return;
            IsIdle = false;
            string stockCodes = "";
            foreach (QuareLioMonitorJHJJSellData data in QuareLioMonitorSellDataInfos)
            {
                if (data.IsChecked)
                {
                    // A checked row without saved parameters aborts the whole submission, and the
                    // guard is released before returning.
                    if (!data.IsCanMonitor)
                    {
                        MessageBox.Error(data.StockCode + "是未评估的不能监控", "提示");
                        IsIdle = true;
                        return;
                    }
                    stockCodes += data.StockCode + ",";
                }
            }
            if (stockCodes != "")
            {
                MonitorState = "正常";
                MonitorPrompt = "正在监控中,请勿操作...";
                Task.Run(() =>
                {
                    // This drops the trailing comma and appends the terminator the template
                    // expects. For example, "600000,000001," becomes "600000,000001|".
                    stockCodes = stockCodes.Substring(0, stockCodes.Length - 1) + "|";
                    QuantizationApiResult result = QuantizationStatic.GetApi().TemplateTradeParamsAdd("HJ_sell_params", stockCodes);
                    if (result.ErrorNo == 0)
                    {
                        QuantizationApiResult<HttpRequest.TradeTemplateIdInfo> result2 = QuantizationStatic.GetApi().TradeTemplateStrategyAdd("HJ_sell_params");
                        if (result2.ErrorNo == 0)
                        {
                            string strategyId = result2.Result.strategy_id;
                            if (strategyId != null && strategyId != "")
                            {
                                // The trade reuses the template name and the new strategy id. When
                                // the status is "OK", the message carries the trade id that is
                                // kept for stopping.
                                QuantizationApiResultEx trade = QuantizationStatic.GetApi().AddTrade("金瀚金睿卖出" + DateTime.Now, "HJ_sell_params", strategyId, "0.00:01:00", "高温时间", null, null, "1", null, "Y", "Y", null);
                                if (trade.Status == "OK")
                                {
                                    tradeId = trade.Message;
                                }
                                else
                                {
                                    tradeId = null;
                                    // If any later step fails, the template parameters are reset
                                    // to an empty string so no stale stock list is left behind.
                                    QuantizationStatic.GetApi().TemplateTradeParamsAdd("HJ_sell_params", "");
                                    MessageBox.Error("添加交易发生错误:" + trade.Message, "提示");
                                }
                            }
                            else
                            {
                                QuantizationStatic.GetApi().TemplateTradeParamsAdd("HJ_sell_params", "");
                                MessageBox.Error("添加交易时发生错误:" + result2.ErrorInfo, "提示");
                            }
                        }
                        else
                        {
                            QuantizationStatic.GetApi().TemplateTradeParamsAdd("HJ_sell_params", "");
                            MessageBox.Error("添加交易时发生错误:" + result2.ErrorInfo, "提示");
                        }

                    }
                    else
                    {
                        MessageBox.Error("提交修改模板时发生错误:" + result.ErrorInfo, "提示");
                    }
                    // Every outcome, success or failure, pulls the next timer tick forward so the
                    // grid and status reflect the new server state.
                    OnRefreshCommand();
                });
            }
            else
            {
                MessageBox.Error("未选择", "提示");
            }
            IsIdle = true;
        }
        /// <summary>
        /// Stops the stored trade. Only when the stop succeeds does it clear the template
        /// parameters and delete the trade, so a failed stop leaves everything in place.
        /// </summary>
        void OnStopMonitor()
        {
            MonitorState = "正常";
            MonitorPrompt = "正在停止监控中,请勿操作...";
            Task.Run(() =>
            {
                QuantizationApiResultEx result = QuantizationStatic.GetApi().StopTrade(tradeId);
                if (result.Status == "OK")
                {
                    QuantizationStatic.GetApi().TemplateTradeParamsAdd("HJ_sell_params", "");
                    QuantizationStatic.GetApi().DeleteTrade(tradeId);
                }
                else
                {
                    MessageBox.Error("停止监控发生错误:" + result.Message, "提示");
                }
                OnRefreshCommand();
            });
        }

        /// <summary>
        /// Reads the template's trade status into MonitorState. It also sets IsCanModify, the
        /// prompt and the tab title that go with that status.
        /// </summary>
        void QueryMonitorState()
        {
            QuantizationApiResult<HttpRequest.TradeTemplateStatusInfo> result = QuantizationStatic.GetApi().TradeTemplateStatusQuery("HJ_sell_params", null);
            if (result.ErrorNo == 0)
            {
                MonitorState = result.Result.trade_status;
                if (MonitorState == "监控")
                {
                    // While the status is "监控", the trade id is taken from the server, so a view
                    // opened during monitoring can still stop the trade.
                    tradeId = result.Result.trade_id;
                    IsCanModify = false;
                    MonitorPrompt = "正在监控中,请勿操作...";
                    TabItemName = "金瀚金睿卖出监控中...";
                }
                else
                {
                    MonitorPrompt = "";
                    TabItemName = "金瀚金睿卖出";
                    IsCanModify = true;

                    // A remembered trade id with a status other than "监控" means monitoring has
                    // ended. Any row still marked "开启" is switched to "关闭" and the template
                    // parameters are cleared. The id is dropped only on a later tick that finds no
                    // open rows.
                    if (tradeId != null)
                    {
                        bool isStop = true;
                        foreach (var infoData in QuareLioMonitorSellDataInfos)
                        {
                            if (infoData.ObStatus == "开启")
                            {
                                isStop = false;
                                infoData.ObStatus = "关闭";
                            }
                        }
                        if (isStop)
                        {
                            tradeId = null;
                        }
                        else
                        {
                            QuantizationStatic.GetApi().TemplateTradeParamsAdd("HJ_sell_params", "");
                        }
                    }
                }
            }
            else
            {
                // When the query fails, modification stays locked and the error text is shown in
                // the prompt.
                IsCanModify = false;
                MonitorState = "正常";
                MonitorPrompt = "查询是否是监控状态时发生错误:" + result.ErrorInfo;
                TabItemName = "金瀚金睿卖出";
            }
        }

        /// <summary>
        /// Reloads the holdings, then overlays each holding's saved sell parameters. It returns
        /// early, doing nothing, if another reload or submission holds the IsIdle guard.
        /// </summary>
        void RefreshViewData()
        {

            if (!IsIdle)
                return;
            IsIdle = false;
            QuantizationApiResult<HttpRequest.TemplateAccountHoldInfos> result = QuantizationStatic.GetApi().TemplateQueryAccountHold(false);
            // If the holdings query fails or returns no list, the grid is left untouched.
            if (result.ErrorNo != 0 || result.Result.ma_hold_list == null)
            {
                IsIdle = true;
                return;
            }
            List<HttpRequest.TemplateAccountHoldInfo> accountHoldInfoList = result.Result.ma_hold_list;
            int holdingCount = result.Result.ma_hold_list.Count;
            // A change in row count rebuilds the collection from scratch, which resets every check
            // box and select-all. An equal count updates the existing rows in place, so check
            // states survive.
            bool isAddData = holdingCount != QuareLioMonitorSellDataInfos.Count;
            if (isAddData)
            {
                IsSelectedAll = false;
                // Collection changes are marshalled to the UI thread because this method runs on
                // the timer thread.
                Execute.OnUIThread(() => QuareLioMonitorSellDataInfos.Clear());
            }
            for (int i = 0; i < holdingCount; i++)
            {
                var result1 = accountHoldInfoList[i];
                QuareLioMonitorJHJJSellData data = isAddData ? new QuareLioMonitorJHJJSellData() : QuareLioMonitorSellDataInfos[i];
                data.StockCode = result1.stock_code;
                data.StockName = result1.stock_name;
                data.MarketValue = result1.market_value;
                data.CostPrice = result1.cost_price;
                data.EnableAmount = result1.enable_amount;
                // A null income balance or profit ratio is shown as 0.
                data.FloatProfit = result1.income_balance == null ? 0 : result1.income_balance;
                data.HoldAmount = result1.hold_amount;
                data.LastPrice = result1.last_price;
                data.ProfitRatio = result1.profit_ratio == null ? 0 : result1.profit_ratio;
                if (isAddData)
                {
                    data.IsChecked = false;
                    data.IsCanMonitor = false;
                    data.IsCanModify = true;
                    Execute.OnUIThread(() => QuareLioMonitorSellDataInfos.Add(data));
                }
            }
            QuantizationApiResult<HttpRequest.QuareLioMonitorInfo> result2 = QuantizationStatic.GetApi().TemplateParamsQuery("HJ_sell_params", "jhjj_sell_params_list");
            // With no parameter list, every row is reset to "not monitorable" and editable, and
            // all its parameter fields are cleared.
            if (result2.ErrorNo != 0 || result2.Result.jhjj_sell_params_list == null || result2.Result.jhjj_sell_params_list.Count <= 0)
            {
                for (int i = 0; i < holdingCount; i++)
                {
                    QuareLioMonitorJHJJSellData data = QuareLioMonitorSellDataInfos[i];
                    data.IsCanMonitor = false;
                    data.IsCanModify = true;
                    data.SellRate = null;
                    data.ThreeValueRate = null;
                    data.ThreeValuePrice = null;
                    data.AMTime = null;
                    data.PMTime = null;
                    data.Status = null;
                    data.ObStatus = null;
                }
                IsIdle = true;
                return;
            }
            List<HttpRequest.QuareLioMonitorJHJJSellParams> monitorParamsList = result2.Result.jhjj_sell_params_list;
            int sellCount = result2.Result.jhjj_sell_params_list.Count;
            // Each holding is matched to its parameters by stock code. The first match wins; a
            // holding with no match gets its parameter fields cleared.
            for (int i = 0; i < holdingCount; i++)
            {
                HttpRequest.TemplateAccountHoldInfo accountHoldInfo = accountHoldInfoList[i];
                QuareLioMonitorJHJJSellData data = QuareLioMonitorSellDataInfos[i];
                bool isMonitor = false;
                for (int j = 0; j < sellCount; j++)
                {
                    HttpRequest.QuareLioMonitorJHJJSellParams sellParams = monitorParamsList[j];
                    if (sellParams.stock == accountHoldInfo.stock_code)
                    {
                        isMonitor = true;
                        data.IsCanMonitor = true;
                        data.ObStatus = sellParams.ob_status;
                        // The server rate is a fraction, shown here as a percentage. For example,
                        // 0.05 becomes 5.
                        data.SellRate = sellParams.jhjj_sell_rate * 100;
                        data.Status = sellParams.status;
                        // A non-empty status other than "开启" unchecks the row and makes it
                        // read-only.
                        if (data.Status != "开启" && data.Status != "" && data.Status != null)
                        {
                            data.IsChecked = false;
                            data.IsCanModify = false;
                        }
                        data.ThreeValueRate = sellParams.jhjj_value_rate_info;
                        data.ThreeValuePrice = sellParams.jhjj_sell_premium_price;
                        data.AMTime = sellParams.jhjj_sell_am_time;
                        data.PMTime = sellParams.jhjj_sell_pm_time;

                        break;
                    }
                }
                if (!isMonitor)
                {
                    data.IsCanModify = true;
                    data.IsCanMonitor = false;
                    data.SellRate = null;
                    data.ThreeValueRate = null;
                    data.ThreeValuePrice = null;
                    data.AMTime = null;
                    data.PMTime = null;
                    data.Status = null;
                    data.ObStatus = null;
                }
            }
            IsIdle = true;
        }

        /// <summary>
        /// Runs the reload before the status query so rows exist when QueryMonitorState flips their
        /// ObStatus. The timer is re-armed last, and only after both steps have finished.
        /// </summary>
        void OntimerTimer(object timerinfo)
        {
            lock (tickLock)
            {
                RefreshViewData();
                QueryMonitorState();
                Setcallback();
            }
        }

        /// <summary>
        /// Re-arms the one-shot timer after the given delay. The default is the 30-second polling
        /// interval; OnRefreshCommand uses 100 ms to refresh almost immediately.
        /// </summary>
        void Setcallback(int time = 30000)
        {
            if (timer != null)
                timer.Change(time, -1);
        }

        /// <summary>
        /// Each getter returns a new DelegateCommand on every read.
        /// </summary>
        public ICommand MonitorCommand { get { return new DelegateCommand(OnMonitorCommand); } }
        public ICommand RefreshCommand { get { return new DelegateCommand(OnRefreshCommand); } }
        public ICommand SettingCommand { get { return new DelegateCommand(OnSettingCommand); } }
        public ICommand IsCheckedCommand { get { return new DelegateCommand<bool>(OnIsCheckedCommand); } }
        public ICommand IsAllCheckedCommand { get { return new DelegateCommand<bool>(OnIsAllCheckedCommand); } }
        /// <summary>
        /// Toggles monitoring based on the last polled state. Any state other than "监控", "正常" or
        /// "监控结束" makes the command do nothing.
        /// </summary>
        void OnMonitorCommand()
        {
            if (MonitorState == "监控")
            {
                OnStopMonitor();
            }
            else if (MonitorState == "正常" || MonitorState == "监控结束")
            {
                OnSetMonitor();
            }
        }

        void OnIsAllCheckedCommand(bool isAllChecked)
        {
            foreach (var infoData in QuareLioMonitorSellDataInfos)
            {
                infoData.IsChecked = isAllChecked;
            }
        }

        /// <summary>
        /// Keeps select-all in step with the rows. Unchecking any row clears it; checking a row
        /// sets it only when every row is checked. For example, with three rows of which two are
        /// checked, checking the third sets select-all to true.
        /// </summary>
        void OnIsCheckedCommand(bool isChecked)
        {
            if (!isChecked)
            {
                if (IsSelectedAll != false)
                {
                    IsSelectedAll = false;
                }
                return;
            }

            if (isChecked && IsSelectedAll != true)
            {
                foreach (var infoData in QuareLioMonitorSellDataInfos)
                {
                    if (infoData.IsChecked != true)
                        return;
                }
                IsSelectedAll = true;
            }
        }

        void OnRefreshCommand()
        {
            Setcallback(100);
        }

        /// <summary>
        /// Opens the parameter dialog for the checked stocks, but only when IsCanModify is true.
        /// The codes are joined with commas without a terminator, for example "600000,000001",
        /// unlike the "|"-terminated list used when starting.
        /// </summary>
        public void OnSettingCommand()
        {
            if (!IsCanModify)
            {
                MessageBox.Error("监控中或未停止监控无法设置监控", "提示");
                return;
            }
            string stockCodes = "";
            AddQuantizationQuareLioJHJJSellViewModel vm;
            foreach (var infoData in QuareLioMonitorSellDataInfos)
            {
                if (infoData.IsChecked)
                {
                    stockCodes += infoData.StockCode + ",";
                }
            }
            if (stockCodes != "")
            {
                stockCodes = stockCodes.Substring(0, stockCodes.Length - 1);
            }
            else
            {
                MessageBox.Error("未选择", "提示");
                return;
            }
            vm = IoC.Get<IPlugin>("AddQuantizationQuareLioJHJJSellViewModel") as AddQuantizationQuareLioJHJJSellViewModel;
            vm.StockCodes = stockCodes;
            // Only a confirmed dialog triggers the early refresh that reloads the saved
            // parameters.
            if (WindowManager.ShowDialog(vm) == true)
            {
                OnRefreshCommand();
            }
        }
    }
}
