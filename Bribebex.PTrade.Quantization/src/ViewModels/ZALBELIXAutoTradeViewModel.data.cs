/*
 * Fetches, loads and saves the trading template and runs the stop and start requests behind the
 * trade command. QueryTradeStatus maps the server's status into TradeState and publishes a message
 * whenever the running trade id changes. LoadTemplate loads the saved parameters once, on a
 * background task, guarded by IsIdle and isTemplateLoaded. SaveConfig chains four server calls and
 * stops at the first failure; it and StopTrade both re-arm the timer at 0 so the next poll shows
 * the outcome. The three sizing checkboxes are kept so per-share funding never stays on together
 * with either of the other two. Unchecked options travel as -999999 and load back as unticked with
 * a value of 0.
 */
using Bribebex.WPF.Core;
using System.Threading.Tasks;
using Bribebex.PTrade.Quantization.Models;
using System.Collections.Generic;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PBOXFAST.Infrastructure;
using System;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 菜单(workspace)的内容数据
    /// </summary>
    public partial class ZALBELIXAutoTradeViewModel
    {
        /// <summary>
        /// 查询交易状态
        /// </summary>
        private void QueryTradeStatus()
        {
            // Runs on the timer's thread pool callback; the server's trade_status becomes
            // TradeState as it is.
            var Data = QuantizationStatic.GetApi().TradeTemplateStatusQuery("zalbelix027");
            if (Data.ErrorNo == 0 && Data.Result != null)
            {
                TradeState = Data.Result.trade_status;
                if (TradeState == "0")
                {
                    // A message is published only when the id differs from the last poll, so
                    // subscribers get one notice per new trade rather than one every 30 seconds;
                    // the id is also stored in QuantizationStatic.ZALBELIXTradeId.
                    if (tradeId != Data.Result.trade_id)
                    {
                        tradeId = Data.Result.trade_id;
                        QuantizationStatic.ZALBELIXTradeId = tradeId;
                        var message = new ZALBELIXTradeMessage { TradeId = tradeId };
                        EventAggregator.GetEvent<PubSubEvent<ZALBELIXTradeMessage>>().Publish(message);
                    }
                    TradePrompt = "正在交易…";
                }
                else
                {
                    // When nothing is running, the id is cleared once and a message with a null
                    // TradeId is published.
                    if (tradeId != null)
                    {
                        tradeId = null;
                        QuantizationStatic.ZALBELIXTradeId = tradeId;
                        var message = new ZALBELIXTradeMessage { TradeId = tradeId };
                        EventAggregator.GetEvent<PubSubEvent<ZALBELIXTradeMessage>>().Publish(message);
                    }
                    TradePrompt = "";
                }
            }
            else
            {
                // A failed query sets "-1", so the trade command does nothing until a later poll
                // succeeds.
                TradeState = "-1";
                TradePrompt = "查询失败：" + Data.ErrorInfo;
            }
        }

        /// <summary>
        /// Id of the running trade from the latest poll; StopTrade sends it to the server.
        /// </summary>
        private string tradeId;

        /// <summary>
        /// 模板数据处理
        /// </summary>
        private void LoadTemplate()
        {
            // IsIdle works as a busy flag so only one load runs at a time. isTemplateLoaded stops
            // further loads once the template has been read, while a failed query leaves it false
            // so each tick retries.
            if (IsIdle == false || isTemplateLoaded)
            {
                return;
            }
            // Cleared before the task is started so the next tick cannot start a second load.
            IsIdle = false;
            try
            {
                Task.Run(() =>
                {
                    try
                    {
                        LoadTemplateData();
                    }
                    catch
                    {
                        // Only failures reset IsIdle here; on success LoadTemplateData resets it
                        // itself.
                        IsIdle = true;
                    }
                });
            }
            catch
            {
                IsIdle = true;
            }
        }
        private bool isTemplateLoaded;

        #region 其他数据
        /// <summary>
        /// 单次投入资金-模块关联
        /// </summary>
        private void OnCheckBasicFundChanged()
        {
            // Example: with CheckSingleFund on, ticking CheckBasicFund turns CheckSingleFund off.
            // Its own handler then sees it off and does nothing, so the callbacks do not loop.
            if (CheckBasicFund && CheckSingleFund)
            {
                CheckSingleFund = false;
            }
        }

        /// <summary>
        /// 单次投入仓位-模块关联
        /// </summary>
        private void OnCheckSinglePrecentChanged()
        {
            if (CheckSinglePrecent && CheckSingleFund)
            {
                CheckSingleFund = false;
            }
        }

        /// <summary>
        /// 每股投入资金-模块关联
        /// </summary>
        private void OnCheckSingleFundChanged()
        {
            // Ticking per-share funding clears both other sizing options. The amount and
            // percentage options can still be on together.
            if (CheckSingleFund)
            {
                if (CheckBasicFund || CheckSinglePrecent)
                {
                    CheckBasicFund = false;
                    CheckSinglePrecent = false;
                }
            }
        }



        /// <summary>
        /// 指数回测--控制指令
        /// </summary>
        /// <param name="e"></param>
        private void OnBacktestControl(ZALBELIXBacktestControlMessage e)
        {
            // Acts only when Signal is true. It opens a new backtest window loaded with the
            // current settings, using the same time-range and unset-value conventions as
            // SaveConfig.
            if (e.Signal == true)
            {
                if (string.IsNullOrEmpty(StrategyIds))
                {
                    StrategyIds = "";
                }

                var plugin = new ZALBELIXBackTestViewModel();
                plugin.BackTestParamsInfo = new BackTestParams();
                // Example: a start of 09:30:00 and an end of 14:57:00 give "09:30:00-14:57:00".
                plugin.BackTestParamsInfo.BuyTime = BuyStartTime.ToString("HH:mm:ss") + "-" + BuyEndTime.ToString("HH:mm:ss");
                plugin.BackTestParamsInfo.SellTime = SellStartTime.ToString("HH:mm:ss") + "-" + SellEndTime.ToString("HH:mm:ss");
                plugin.BackTestParamsInfo.StrategyIds = StrategyIds;
                plugin.BackTestParamsInfo.BuyPriceLow = BuyPriceLow;
                plugin.BackTestParamsInfo.BuyPriceHigh = BuyPriceHigh;
                plugin.BackTestParamsInfo.ProfitPrice = ProfitPrice;
                plugin.BackTestParamsInfo.LossPrice = LossPrice;
                plugin.BackTestParamsInfo.ProfitPosition = ProfitPosition;
                plugin.BackTestParamsInfo.LossPosition = LossPosition;
                plugin.BackTestParamsInfo.BasicFund = CheckBasicFund ? BasicFund : InvalidValue;
                plugin.BackTestParamsInfo.SinglePrecent = CheckSinglePrecent ? SinglePrecent : InvalidValue;
                plugin.BackTestParamsInfo.SingleFund = CheckSingleFund ? SingleFund : InvalidValue;
                // HoldNumber is an int, so the literal -999999 is used here in place of the
                // decimal InvalidValue.
                plugin.BackTestParamsInfo.HoldNumber = CheckHoldNumber ? HoldNumber : -999999;
                plugin.BackTestParamsInfo.CheckAutoPurchase = CheckAutoPurchase ? 1 : 0;
                plugin.BackTestParamsInfo.CheckAutoRepo = CheckAutoRepo ? 1 : 0;
                QuantizationStatic.ZALBELIXBackTestId = "ZALBELIXBackTestViewModel";
                WindowManager.ShowWindow(plugin, null, false, true);

            }
        }

        /// <summary>
        /// 指数回测--控制指令过滤
        /// </summary>
        /// <param name="e"></param>
        private bool FilterBacktestControl(ZALBELIXBacktestControlMessage e)
        {
            return e.GroupId == GroupId;
        }

        /// <summary>
        /// Last pool ids received for each side; OnStrategy joins them into StrategyIds.
        /// </summary>
        private string buyStrategyIds;
        private string sellStrategyIds;
        /// <summary>
        /// 指数回测--股票池信息
        /// </summary>
        /// <param name="e"></param>
        private void OnStrategy(ZALBELIXStrategyMessage e)
        {
            // Any Type other than "Buy" is stored as the sell side.
            if (e.Type == "Buy")
            {
                buyStrategyIds = e.StrategyIds;
            }
            else
            {
                sellStrategyIds = e.StrategyIds;
            }

            // Examples: buy "a" and sell "" give "a"; buy "" and sell "b" give "b"; "a" and "b"
            // give "a&b"; both empty give the sell value.
            if (string.IsNullOrEmpty(buyStrategyIds))
            {
                StrategyIds = sellStrategyIds;
            }
            else if (string.IsNullOrEmpty(sellStrategyIds))
            {
                StrategyIds = buyStrategyIds;
            }
            else
            {
                StrategyIds = buyStrategyIds + "&" + sellStrategyIds;
            }
        }

        /// <summary>
        /// 指数回测--股票池信息过滤
        /// </summary>
        /// <param name="e"></param>
        private bool FilterStrategy(ZALBELIXStrategyMessage e)
        {
            return e.GroupId == GroupId;
        }
        #endregion


        /// <summary>
        /// 停止交易
        /// </summary>
        private void StopTrade()
        {
            // An error box appears only when Status is not "success"; the timer is re-armed either
            // way.
            var Data = QuantizationStatic.GetApi().StopTrade(tradeId);
            if (Data.Status != "success")
            {
                MessageBox.Error("保存异常：" + Data.Message, "系统提示");
            }
            StartTimer(0);
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        private void SaveConfig()
        {
            // Unchecked amount options are sent as "-999999" and the flags as "1" or "0". Decimals
            // use ToString() with the current culture. Times are sent as "HH:mm:ss-HH:mm:ss".
            var parameters = new List<KeyValuePair<string, string>>
            {
               //策略参数
                new KeyValuePair<string, string>("param_type", "zalbelix_bs_params"),
                new KeyValuePair<string, string>("buy_refer_ratio_low", BuyPriceLow.ToString()),
                new KeyValuePair<string, string>("buy_refer_ratio_high", BuyPriceHigh.ToString()),
                new KeyValuePair<string, string>("profit_refer_ratio", ProfitPrice.ToString()),
                new KeyValuePair<string, string>("loss_refer_ratio",LossPrice.ToString()),
                new KeyValuePair<string, string>("profit_trade_ratio", ProfitPosition.ToString()),
                new KeyValuePair<string, string>("loss_trade_ratio", LossPosition.ToString()),
                new KeyValuePair<string, string>("capital_of_transaction",CheckBasicFund?BasicFund.ToString():"-999999"),
                new KeyValuePair<string, string>("capital_use_ratio",CheckSinglePrecent?SinglePrecent.ToString():"-999999"),
                new KeyValuePair<string, string>("capital_of_per_share", CheckSingleFund?SingleFund.ToString():"-999999"),
                new KeyValuePair<string, string>("max_position",CheckHoldNumber?HoldNumber.ToString():"-999999"),
                new KeyValuePair<string, string>("IPO_flag",CheckAutoPurchase?"1":"0"),
                new KeyValuePair<string, string>("RR_flag",CheckAutoRepo?"1":"0"),
                new KeyValuePair<string, string>("strategy_ids",StrategyIds),
                new KeyValuePair<string, string>("buy_time",BuyStartTime.ToString("HH:mm:ss") + "-" + BuyEndTime.ToString("HH:mm:ss")),
                new KeyValuePair<string, string>("sell_time",SellStartTime.ToString("HH:mm:ss") + "-" + SellEndTime.ToString("HH:mm:ss")),
                new KeyValuePair<string, string>("def_open_num","2"),
            };

            // Each of the four steps runs only if the one before it succeeded; the first failure
            // shows its error text and the rest are skipped.
            var data = QuantizationStatic.GetApi().TradeTemplateParamsAdd("zalbelix027", "zalbelix_template_statistics_platform_filter", parameters);
            if (data.ErrorNo == 0)
            {

                var data2 = QuantizationStatic.GetApi().TradeTemplateStrategyAdd("zalbelix027");
                // A non-empty strategy_id is required because AddTrade needs it.
                if (data2.ErrorNo == 0 && data2.Result != null && data2.Result.strategy_id != null && data2.Result.strategy_id != "")
                {
                    var data3 = QuantizationStatic.GetApi().TemplateTradeParamsInfoCreate("zalbelix027");
                    if (data3.ErrorNo == 0)
                    {
                        // The trade name has the current local date and time appended, and
                        // data3.Result is passed on as the trade parameters.
                        var Data = QuantizationStatic.GetApi().AddTrade("KSAI布局分析交易" + DateTime.Now.ToString(), "zalbelix027", data2.Result.strategy_id,
                            "0.1.0", "bs#init#init", null, null, "2", data3.Result, "0", "0", null);
                        if (Data.Status != "success")
                        {
                            MessageBox.Error("保存异常：" + Data.Message, "系统提示");
                        }
                    }
                    else
                    {
                        MessageBox.Error("保存失败：" + data3.ErrorInfo, "系统提示");
                    }
                }
                else
                {
                    MessageBox.Error("保存失败：" + data2.ErrorInfo, "系统提示");
                }
            }
            else
            {
                MessageBox.Error("保存失败：" + data.ErrorInfo, "系统提示");
            }

            // Always runs, so a poll refreshes TradeState from "-1" whatever the outcome.
            StartTimer(0);
        }

        /// <summary>
        /// 模板数据处理
        /// </summary>
        private void LoadTemplateData()
        {
            var data = QuantizationStatic.GetApi().TradeTemplateParamsQuery("zalbelix027", "zalbelix_bs_params");
            if (data.ErrorNo == 0 && data.Result != null && data.Result.zalbelix_bs_params != null)
            {
                // The flag is set before the fields are parsed, so an exception while parsing the
                // times below still prevents any later reload.
                isTemplateLoaded = true;
                var info = data.Result.zalbelix_bs_params;
                // Example: a stored -999999 shows 0, and a stored 1.5 shows 1.5.
                BuyPriceLow = info.buy_refer_ratio_low <= InvalidValue ? 0 : info.buy_refer_ratio_low;
                BuyPriceHigh = info.buy_refer_ratio_high <= InvalidValue ? 0 : info.buy_refer_ratio_high;
                ProfitPrice = info.profit_refer_ratio <= InvalidValue ? 0 : info.profit_refer_ratio;
                LossPrice = info.loss_refer_ratio <= InvalidValue ? 0 : info.loss_refer_ratio;
                ProfitPosition = info.profit_trade_ratio <= InvalidValue ? 0 : info.profit_trade_ratio;
                LossPosition = info.loss_trade_ratio <= InvalidValue ? 0 : info.loss_trade_ratio;
                // Each checkbox assignment fires its exclusion handler. If all three funding
                // values are stored as set, the CheckSingleFund assignment below turns the other
                // two off.
                CheckBasicFund = info.capital_of_transaction > InvalidValue;
                BasicFund = info.capital_of_transaction <= InvalidValue ? 0 : info.capital_of_transaction;
                CheckSinglePrecent = info.capital_use_ratio > InvalidValue;
                SinglePrecent = info.capital_use_ratio <= InvalidValue ? 0 : info.capital_use_ratio;
                CheckSingleFund = info.capital_of_per_share > InvalidValue;
                SingleFund = info.capital_of_per_share <= InvalidValue ? 0 : info.capital_of_per_share;
                CheckHoldNumber = info.max_position > InvalidValue;
                HoldNumber = info.max_position <= -999999 ? 0 : info.max_position;
                CheckAutoPurchase = info.IPO_flag == 1;
                CheckAutoRepo = info.RR_flag == 1;

                if (!string.IsNullOrEmpty(info.buy_time))
                {
                    // Splits "HH:mm:ss-HH:mm:ss" on '-' and uses only the first two parts; each
                    // parses to a DateTime carrying today's date.
                    var timeStr = info.buy_time.Split('-');
                    BuyStartTime = Convert.ToDateTime(timeStr[0]);
                    BuyEndTime = Convert.ToDateTime(timeStr[1]);
                }
                else
                {
                    // A missing range falls back to the whole day.
                    BuyStartTime = Convert.ToDateTime("00:00:00");
                    BuyEndTime = Convert.ToDateTime("23:59:59");
                }

                if (!string.IsNullOrEmpty(info.sell_time))
                {
                    var timeStr = info.sell_time.Split('-');
                    SellStartTime = Convert.ToDateTime(timeStr[0]);
                    SellEndTime = Convert.ToDateTime(timeStr[1]);
                }
                else
                {
                    SellStartTime = Convert.ToDateTime("00:00:00");
                    SellEndTime = Convert.ToDateTime("23:59:59");
                }

                if (!string.IsNullOrEmpty(info.trade_time))
                {
                    var timeStr = info.trade_time.Split('-');
                    TradeStartTime = Convert.ToDateTime(timeStr[0]);
                    TradeEndTime = Convert.ToDateTime(timeStr[1]);
                }
                else
                {
                    TradeStartTime = Convert.ToDateTime("00:00:00");
                    TradeEndTime = Convert.ToDateTime("23:59:59");
                }
            }
            else
            {
                // When the query fails, only the time ranges are reset and the other fields keep
                // their values. isTemplateLoaded stays false, so the next tick tries again.
                BuyStartTime = Convert.ToDateTime("00:00:00");
                SellStartTime = Convert.ToDateTime("00:00:00");
                TradeStartTime = Convert.ToDateTime("00:00:00");

                BuyEndTime = Convert.ToDateTime("23:59:59");
                SellEndTime = Convert.ToDateTime("23:59:59");
                TradeEndTime = Convert.ToDateTime("23:59:59");
            }
            // Runs on both paths, letting LoadTemplate start again if isTemplateLoaded is still
            // false.
            IsIdle = true;
        }
    }
}
