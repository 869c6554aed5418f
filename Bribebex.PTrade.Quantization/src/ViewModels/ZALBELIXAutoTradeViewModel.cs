/*
 * Holds the editable settings of an automatic trading setup as change-notifying properties and
 * starts or stops that trading on command. The constructor runs the permission check first and,
 * only when it passes, creates the buy and sell condition-editor plugins. OnOpened creates a
 * one-shot timer and fires it at once; each tick polls trade status, loads the saved template and
 * re-arms the timer for 30 seconds. TradeState is the shared state between polling and commands:
 * "-1" means busy or unknown, "0" means a trade is running, and "1" or "2" let the trade command
 * save and start. Backtest and strategy-pool messages are accepted only when their GroupId matches
 * this plugin's.
 */
using Bribebex.PTrade.Core;
using System;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Quantization.Models;
using System.ComponentModel.Composition;
using System.Threading;
using Bribebex.WPF.Core;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PTrade.Quantization.HttpRequest;
using System.Windows;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 自动交易编辑
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ZALBELIXAutoTradeViewModel", typeof(IPlugin))]
    public partial class ZALBELIXAutoTradeViewModel : Plugin
    {
        /// <summary>
        /// 交易买入向导
        /// </summary>
        public IPlugin TradeBuyWizardFactorPlugin
        {
            get { return GetValue(() => TradeBuyWizardFactorPlugin); }
            set { SetValue(() => TradeBuyWizardFactorPlugin, value); }
        }

        /// <summary>
        /// 交易卖出向导
        /// </summary>
        public IPlugin TradeSellWizardFactorPlugin
        {
            get { return GetValue(() => TradeSellWizardFactorPlugin); }
            set { SetValue(() => TradeSellWizardFactorPlugin, value); }
        }

        /// <summary>
        /// 策略池ID
        /// </summary>
        public string StrategyIds
        {
            get { return GetValue(() => StrategyIds); }
            set { SetValue(() => StrategyIds, value); }
        }

        /// <summary>
        /// 买入价格范围（低）
        /// </summary>
        public decimal BuyPriceLow
        {
            get { return GetValue(() => BuyPriceLow); }
            set { SetValue(() => BuyPriceLow, value); }
        }

        /// <summary>
        /// 买入价格范围（高）
        /// </summary>
        public decimal BuyPriceHigh
        {
            get { return GetValue(() => BuyPriceHigh); }
            set { SetValue(() => BuyPriceHigh, value); }
        }

        /// <summary>
        /// 止盈价格
        /// </summary>
        public decimal ProfitPrice
        {
            get { return GetValue(() => ProfitPrice); }
            set { SetValue(() => ProfitPrice, value); }
        }

        /// <summary>
        /// 止损价格
        /// </summary>
        public decimal LossPrice
        {
            get { return GetValue(() => LossPrice); }
            set { SetValue(() => LossPrice, value); }
        }

        /// <summary>
        /// 止盈仓位
        /// </summary>
        public decimal ProfitPosition
        {
            get { return GetValue(() => ProfitPosition); }
            set { SetValue(() => ProfitPosition, value); }
        }

        /// <summary>
        /// 止损仓位
        /// </summary>
        public decimal LossPosition
        {
            get { return GetValue(() => LossPosition); }
            set { SetValue(() => LossPosition, value); }
        }

        /// <summary>
        /// 单次投入资金
        /// </summary>
        public bool CheckBasicFund
        {
            get { return GetValue(() => CheckBasicFund); }
            // Passing OnCheckBasicFundChanged as the change callback keeps this option and
            // CheckSingleFund from both being on; CheckSinglePrecent and CheckSingleFund are
            // paired with handlers the same way.
            set { SetValue(() => CheckBasicFund, value, OnCheckBasicFundChanged); }
        }

        /// <summary>
        /// 单次投入资金
        /// </summary>
        public decimal BasicFund
        {
            get { return GetValue(() => BasicFund); }
            set { SetValue(() => BasicFund, value); }
        }

        /// <summary>
        /// 单次投入仓位
        /// </summary>
        public bool CheckSinglePrecent
        {
            get { return GetValue(() => CheckSinglePrecent); }
            set { SetValue(() => CheckSinglePrecent, value, OnCheckSinglePrecentChanged); }
        }

        /// <summary>
        /// 单次投入仓位
        /// </summary>
        public decimal SinglePrecent
        {
            get { return GetValue(() => SinglePrecent); }
            set { SetValue(() => SinglePrecent, value); }
        }

        /// <summary>
        /// 每股投入资金
        /// </summary>
        public bool CheckSingleFund
        {
            get { return GetValue(() => CheckSingleFund); }
            set { SetValue(() => CheckSingleFund, value, OnCheckSingleFundChanged); }
        }

        /// <summary>
        /// 每股投入资金
        /// </summary>
        public decimal SingleFund
        {
            get { return GetValue(() => SingleFund); }
            set { SetValue(() => SingleFund, value); }
        }

        /// <summary>
        /// 持仓数量上限
        /// </summary>
        public bool CheckHoldNumber
        {
            get { return GetValue(() => CheckHoldNumber); }
            set { SetValue(() => CheckHoldNumber, value); }
        }

        /// <summary>
        /// 持仓数量上限
        /// </summary>
        public int HoldNumber
        {
            get { return GetValue(() => HoldNumber); }
            set { SetValue(() => HoldNumber, value); }
        }

        /// <summary>
        /// 新股自动申购
        /// </summary>
        public bool CheckAutoPurchase
        {
            get { return GetValue(() => CheckAutoPurchase); }
            set { SetValue(() => CheckAutoPurchase, value); }
        }

        /// <summary>
        /// 自动逆回购
        /// </summary>
        public bool CheckAutoRepo
        {
            get { return GetValue(() => CheckAutoRepo); }
            set { SetValue(() => CheckAutoRepo, value); }
        }

        /// <summary>
        /// 交易状态
        /// </summary>
        public string TradeState
        {
            // Set from the server's trade_status on each poll; ExecuteTrade acts only on "0", "1"
            // or "2", so the value "-1" makes the trade command do nothing.
            get { return GetValue(() => TradeState); }
            set { SetValue(() => TradeState, value); }
        }

        /// <summary>
        ///交易提示
        /// </summary>
        public string TradePrompt
        {
            get { return GetValue(() => TradePrompt); }
            set { SetValue(() => TradePrompt, value); }
        }

        /// <summary>
        /// 可买入时间（开始）
        /// </summary>
        public DateTime BuyStartTime
        {
            get { return GetValue(() => BuyStartTime); }
            set { SetValue(() => BuyStartTime, value); }
        }

        /// <summary>
        /// 可买入时间（结束）
        /// </summary>
        public DateTime BuyEndTime
        {
            get { return GetValue(() => BuyEndTime); }
            set { SetValue(() => BuyEndTime, value); }
        }

        /// <summary>
        /// 可卖出时间（开始）
        /// </summary>
        public DateTime SellStartTime
        {
            get { return GetValue(() => SellStartTime); }
            set { SetValue(() => SellStartTime, value); }
        }

        /// <summary>
        /// 可卖出时间（结束）
        /// </summary>
        public DateTime SellEndTime
        {
            get { return GetValue(() => SellEndTime); }
            set { SetValue(() => SellEndTime, value); }
        }

        /// <summary>
        /// 交易模块（开始）
        /// </summary>
        public DateTime TradeStartTime
        {
            get { return GetValue(() => TradeStartTime); }
            set { SetValue(() => TradeStartTime, value); }
        }

        /// <summary>
        /// 交易模块（结束）
        /// </summary>
        public DateTime TradeEndTime
        {
            get { return GetValue(() => TradeEndTime); }
            set { SetValue(() => TradeEndTime, value); }
        }

        /// <summary>
        /// 显示AI自动交易
        /// </summary>
        public bool IsShowAITrade
        {
            get { return GetValue(() => IsShowAITrade); }
            set { SetValue(() => IsShowAITrade, value); }
        }

        /// <summary>
        /// Marks an option as unset. Unchecked amounts are sent or passed on as this value, and on
        /// load any stored value at or below it unticks the option and shows 0.
        /// </summary>
        private const decimal InvalidValue = -999999;
        /// <summary>
        /// 构造函数
        /// </summary>
        public ZALBELIXAutoTradeViewModel()
        {

            // Both pool ids start empty so OnStrategy's empty checks and "&" join work from the
            // first message.
            buyStrategyIds = "";
            sellStrategyIds = "";
            // Must run before the test below, because it is what sets IsShowAITrade.
            CheckAITradePermission();
            if (IsShowAITrade)
            {
                // The buy and sell arrays are identical except for the labels at indexes 3, 7, 13
                // and 14.
                var pluginParam1 = new string[]{
                     "-1",
                     ":btn_ok_yes",
                     ":rb_yes",
                     "向导-买入",
                     "-1",
                     ":btn_ok_yes",
                     ":rb_yes",
                     "向导-买入-买入因子",
                    "",
                    "",
                    "",
                    "-1",
                    ":btn_ok_yes",
                     "向导-买入",
                    "向导-买入-买入因子",
                    "",
                    "",
                };

                var pluginParam2 = new string[]{
                     "-1",
                     ":btn_ok_yes",
                     ":rb_yes",
                     "向导-卖出",
                     "-1",
                     ":btn_ok_yes",
                     ":rb_yes",
                     "向导-卖出-卖出因子",
                    "",
                    "",
                    "",
                    "-1",
                    ":btn_ok_yes",
                     "向导-卖出",
                    "向导-卖出-卖出因子",
                    "",
                    "",
                };

                // The wizard plugins are only resolved and configured here, so when the permission
                // check fails these properties are never assigned.
                TradeBuyWizardFactorPlugin = IoC.Get<IPlugin>("ExpressConditionEditorViewModel");
                TradeBuyWizardFactorPlugin.UpdateParam(pluginParam1);

                TradeSellWizardFactorPlugin = IoC.Get<IPlugin>("ExpressConditionEditorViewModel");
                TradeSellWizardFactorPlugin.UpdateParam(pluginParam2);


            }
        }

        /// <summary>
        /// 打开插件时处理
        /// </summary>
        public override void OnOpened()
        {
            // Shows the busy state until the first status poll replaces it.
            TradeState = "-1";
            if (refreshTimer == null)
            {
                // The timer is created with infinite due time and period so it cannot fire before
                // refreshTimer is assigned; StartTimer(0) then triggers the first tick
                // immediately. The null check keeps reopening from creating a second timer.
                refreshTimer = new Timer(OnTimerTick, null, Timeout.Infinite, Timeout.Infinite);
                StartTimer(0);
            }

            // Subscriptions are made on every OnOpened call; the filter methods pass only messages
            // whose GroupId equals this plugin's GroupId.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ZALBELIXBacktestControlMessage>>().Subscribe(OnBacktestControl, FilterBacktestControl);
            EventAggregator.GetEvent<PubSubEvent<ZALBELIXStrategyMessage>>().Subscribe(OnStrategy, FilterStrategy);

        }

        #region 交易命令

        public ICommand TradeCommand
        {
            get
            {
                // A new DelegateCommand is built on every read of the property.
                return new DelegateCommand(ExecuteTrade);
            }
        }

        /// <summary>
        /// 交易操作
        /// </summary>
        private void ExecuteTrade()
        {
            // Setting "-1" before the background work starts means a second click matches neither
            // branch until a later poll restores the real state. StopTrade and SaveConfig both end
            // with StartTimer(0), so the status is re-queried as soon as they finish.
            if (TradeState == "0")
            {
                TradeState = "-1";
                TradePrompt = "正在执行…";
                Task.Run(StopTrade);
            }
            else if (TradeState == "1" || TradeState == "2")
            {

                // Turns null into an empty string so SaveConfig sends "" for strategy_ids.
                if (string.IsNullOrEmpty(StrategyIds))
                {
                    StrategyIds = "";
                }
                TradeState = "-1";
                TradePrompt = "正在执行…";
                Task.Run(SaveConfig);
            }
        }

        #endregion
        #region 其他命令

        /// <summary>
        /// 判断是否显示AI代客交易
        /// </summary>
        private void CheckAITradePermission()
        {
            try
            {
                // A system config value equal to SYS_YES grants the permission without reading the
                // file.
                var permission = Global.SystemConfig.GetItem("KSAI交易权限")?.Value;
                if (permission == PTrade.Core.Constants.SYS_YES)
                {
                    IsShowAITrade = true;
                    return;
                }

                // Fallback: a base64 text file in the application's base directory.
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GlobalSystemConfig.yml");
                if (File.Exists(path))
                {
                    using (var sr = new StreamReader(path, Encoding.Default))
                    {
                        var txt = sr.ReadToEnd();
                        sr.Close();
                        if (txt != null && txt != "")
                        {
                            // The UTF-8 bytes of this string are the AES key, used with ECB mode
                            // and PKCS7 padding to decrypt the file contents.
                            var keys = "YOUR-32-CHARACTER-AES-KEY-HERE!!";
                            var needDecryptBuffer = Convert.FromBase64String(txt);
                            var decryptResult = new RijndaelManaged
                            {
                                Key = Encoding.UTF8.GetBytes(keys),
                                Mode = CipherMode.ECB,
                                Padding = PaddingMode.PKCS7
                            }.CreateDecryptor().TransformFinalBlock(needDecryptBuffer, 0, needDecryptBuffer.Length);

                            var decryptStr = Encoding.UTF8.GetString(decryptResult);
                            // Permission is granted only when the decrypted text is exactly 32
                            // characters long and characters 12 to 15 read "true".
                            if (decryptStr.Length == 32 && decryptStr.Substring(12, 4) == "true")
                            {
                                IsShowAITrade = true;
                                return;
                            }
                        }
                    }
                }
                // Reached when the file is missing or empty or the decrypted text fails the check.
                // Any exception, such as invalid base64 or bad padding, is caught and leaves
                // IsShowAITrade unchanged.
                IsShowAITrade = false;

            }
            catch
            {

            }
        }

        #endregion

    }
}
