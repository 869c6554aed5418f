/*
 * Runs an automated convertible-bond arbitrage tool. While monitoring is on and the clock is
 * inside the template's time window, any bond update whose dynamic premium rate is at or below the
 * configured threshold places a buy order, and a later rate above it cancels that order. Updates
 * from ConvertibleService are queued and handled one at a time on a background consumer under
 * monitorLock. Entrust numbers of placed orders are kept in TriggeredInfos and pendingBuys under
 * triggeredLock. Deal returns for those numbers trigger a conversion order and, optionally, a
 * follow-up sell. OnOpened loads settings before the consumer starts; passing EndTime or OnClosed
 * withdraws open triggered orders, and OnClosed saves the settings.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using U = TORREBEX.WPF.Core.UcfContext;
using X = QUABERIX.Common.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("ConvertibleAutoArbitrageViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ConvertibleAutoArbitrageViewModel : ToolPlugin
    {
        #region Constructors

        /// <summary>
        /// Collections start empty so the loaders in OnOpened can fill them. The timer's Elapsed
        /// handler is attached once here and is detached only by OnClosed while monitoring.
        /// int.Parse throws if the tool constant is not numeric.
        /// </summary>
        public ConvertibleAutoArbitrageViewModel()
        {
            // Uses the one shared ConvertibleService instance, which supplies bond data and the
            // update event.
            this.ConvertibleService = Singleton<ConvertibleService>.Instance;
            this.MonitorInfos = new ObservableCollection<ConvertibleInfo>();
            this.BlackList = new List<X.QuoteSnapshot>();
            this.TriggeredInfos = new Dictionary<string, X.QuoteCode>();
            this.EntrustInfos = new ObservableCollection<EntrustQryResponse>();
            this.DealInfos = new ObservableCollection<DealQryResponse>();
            this.LogInfos = new ObservableCollection<ConvertibleAutoArbitrageLogInfo>();
            this.Timer = new Timer();
            this.Timer.Elapsed += new ElapsedEventHandler(this.Timer_Elapsed);
            this.UpdateGroup(155);
            this.TradeMenuId = int.Parse(Constant.TOOL_CONVERTIBLE_AUTO_ARBITRAGE);
        }

        #endregion Constructors

        #region Properties

        public ConvertibleService ConvertibleService
        {
            get { return this.GetValue(() => this.ConvertibleService); }
            set { this.SetValue(() => this.ConvertibleService, value); }
        }

        /// <summary>
        /// Holds the bonds chosen at the last start; ProcessConvertibleInfo ignores updates for any
        /// bond not in this list.
        /// </summary>
        public ObservableCollection<ConvertibleInfo> MonitorInfos
        {
            get { return this.GetValue(() => this.MonitorInfos); }
            set { this.SetValue(() => this.MonitorInfos, value); }
        }

        public ConvertibleAutoArbitrageParaTemplateInfo ParaTemplateInfo
        {
            get { return this.GetValue(() => this.ParaTemplateInfo); }
            set { this.SetValue(() => this.ParaTemplateInfo, value); }
        }

        /// <summary>
        /// Bonds excluded from monitoring; InitMonitorInfos matches them by product code and
        /// exchange type.
        /// </summary>
        public List<X.QuoteSnapshot> BlackList
        {
            get { return this.GetValue(() => this.BlackList); }
            set { this.SetValue(() => this.BlackList, value); }
        }

        /// <summary>
        /// Maps the entrust number of every successful buy to its bond code and market. It decides
        /// which orders, deals and withdrawals belong to this tool and is persisted per fund
        /// account.
        /// </summary>
        public Dictionary<string, X.QuoteCode> TriggeredInfos
        {
            get { return this.GetValue(() => this.TriggeredInfos); }
            set { this.SetValue(() => this.TriggeredInfos, value); }
        }

        public ObservableCollection<EntrustQryResponse> EntrustInfos
        {
            get { return this.GetValue(() => this.EntrustInfos); }
            set { this.SetValue(() => this.EntrustInfos, value); }
        }

        public ObservableCollection<DealQryResponse> DealInfos
        {
            get { return this.GetValue(() => this.DealInfos); }
            set { this.SetValue(() => this.DealInfos, value); }
        }

        public ObservableCollection<ConvertibleAutoArbitrageLogInfo> LogInfos
        {
            get { return this.GetValue(() => this.LogInfos); }
            set { this.SetValue(() => this.LogInfos, value); }
        }

        public int CTabSelectedIndex
        {
            get { return this.GetValue(() => this.CTabSelectedIndex); }
            set { this.SetValue(() => this.CTabSelectedIndex, value); }
        }

        /// <summary>
        /// Each read of these command properties builds a new DelegateCommand around the target
        /// method.
        /// </summary>
        public ICommand MonitorCommand => new DelegateCommand(this.ToggleMonitoring);

        /// <summary>
        /// Changed only inside monitorLock. The queue producer reads it without the lock, but
        /// ProcessConvertibleInfo checks it again under the lock before acting.
        /// </summary>
        public bool IsMonitoring
        {
            get { return this.GetValue(() => this.IsMonitoring); }
            set { this.SetValue(() => this.IsMonitoring, value); }
        }

        /// <summary>
        /// True while OnOpened loads data or a toggle is running; ToggleMonitoring returns at once
        /// while it is set, so a second click cannot start a parallel toggle.
        /// </summary>
        public bool IsInitializing
        {
            get { return this.GetValue(() => this.IsInitializing); }
            set { this.SetValue(() => this.IsInitializing, value); }
        }

        public ICommand SetParaCommand => new DelegateCommand(this.SetPara);

        public ICommand SetBlackListCommand => new DelegateCommand(this.SetBlackList);
        public ICommand ExportCommand => new DelegateCommand(this.Export);

        public ICommand RefreshCommand => new DelegateCommand(this.Refresh);

        public Timer Timer
        {
            get { return this.GetValue(() => this.Timer); }
            set { this.SetValue(() => this.Timer, value); }
        }

        #endregion Properties

        #region Methods

        public override void OnOpened()
        {
            base.OnOpened();
            this.IsInitializing = true;
            // Loading runs off the calling thread, and IsInitializing blocks ToggleMonitoring
            // until the template that the time checks read is loaded.
            TaskHelper.Run(() =>
            {
                this.LoadParaTemplateInfo();
                this.LoadBlackList();
                this.LoadTriggeredInfos();
                // The consumer starts after TriggeredInfos is loaded, so processed updates see the
                // entrust numbers saved from earlier sessions.
                this.StartProcessing();
                this.IsInitializing = false;
            });

        }

        public override void OnClosed()
        {
            // Performs the same stop as the end-time branch of Timer_Elapsed. It also detaches
            // Elapsed so the timer cannot fire into a closed view.
            lock(this.monitorLock)
            {
                if(this.IsMonitoring)
                {
                    this.Timer.Stop();
                    this.Timer.Elapsed -= new ElapsedEventHandler(this.Timer_Elapsed);
                    this.ConvertibleService.ConvertibleInfoUpdate -= new ConvertibleInfoEventHandler(this.ConvertibleService_ConvertibleInfoUpdate);
                    this.WithdrawAll();
                    this.IsMonitoring = false;
                }
            }
            // Completing the queue lets the consumer loop in StartProcessing drain the remaining
            // items and then end. Any later Add on a completed BlockingCollection throws
            // InvalidOperationException.
            this.infoQueue.CompleteAdding();
            // Settings are saved whether or not monitoring was on.
            this.SaveParaTemplateInfo();
            this.SaveBlackList();
            this.SaveTriggeredInfos();
            base.OnClosed();
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // Only deal returns with RealType and RealStatus both '0' get through.
            // HandleDealReturn then drops any whose entrust number is not in TriggeredInfos.
            base.SubscribeMessage<DealReturnMessage>(msg =>
            {
                this.HandleDealReturn(msg.DealReturn);
            }, msg => msg.DealReturn.RealType == '0' && msg.DealReturn.RealStatus == '0');

            // Entrust and deal refreshes run on the UI thread and only for messages of the current
            // fund account, because they replace the EntrustInfos and DealInfos collections.
            base.SubscribeMessage<EntrustInfoUpdateMessage>(msg =>
            {
                this.RefreshEntrustInfos();
            }, msg => msg.FundAccount == this.SecuUser.FundAccount, ThreadOption.UIThread);

            base.SubscribeMessage<DealInfoUpdateMessage>(msg =>
            {
                this.RefreshDealInfos();
            }, msg => msg.FundAccount == this.SecuUser.FundAccount, ThreadOption.UIThread);
        }

        private void ToggleMonitoring()
        {
            TaskHelper.Run(() =>
            {
                lock(this.monitorLock)
                {
                    // A click during loading or during another toggle is dropped rather than
                    // queued.
                    if(this.IsInitializing)
                    {
                        return;
                    }
                    this.IsInitializing = true;
                    // Stopping here only detaches the update event and stops the timer, so orders
                    // already placed stay open. The end-time stop in Timer_Elapsed and OnClosed
                    // also call WithdrawAll.
                    if(this.IsMonitoring)
                    {
                        this.AddLog("停止监控", "-", "-");
                        this.Timer.Stop();
                        this.ConvertibleService.ConvertibleInfoUpdate -= new ConvertibleInfoEventHandler(this.ConvertibleService_ConvertibleInfoUpdate);
                    }
                    else
                    {
                        // A start outside BeginTime to EndTime is refused and logged, and
                        // IsMonitoring stays false.
                        if(!this.IsInMonitorTime(DateTime.Now))
                        {
                            this.AddLog("不在监控时间之内", "-", "-");
                            this.IsInitializing = false;
                            return;
                        }
                        this.AddLog("开始监控", "-", "-");
                        // The bond set is rebuilt on every start, so black list or template
                        // changes made while stopped take effect here.
                        this.InitMonitorInfos();
                        // Until IsMonitoring flips below, the handler drops updates, so nothing is
                        // queued before MonitorInfos is complete.
                        this.ConvertibleService.ConvertibleInfoUpdate += new ConvertibleInfoEventHandler(this.ConvertibleService_ConvertibleInfoUpdate);
                        this.Timer.Start();
                    }
                    this.IsMonitoring = !this.IsMonitoring;
                    this.IsInitializing = false;
                }
            });
        }

        /// <summary>
        /// The dialog edits its own view model. ParaTemplateInfo is replaced only when the dialog
        /// closes with true, so a cancel keeps the current template.
        /// </summary>
        private void SetPara()
        {
            ConvertibleAutoArbitrageParaTemplateViewModel dialogViewModel =
                new ConvertibleAutoArbitrageParaTemplateViewModel(this.ParaTemplateInfo);
            if(this.WindowManager.ShowDialog(dialogViewModel) == true)
            {
                this.ParaTemplateInfo = dialogViewModel.ParaTemplateInfo;
            }
        }

        /// <summary>
        /// On OK the black list is replaced with a copy of the dialog's list. It affects monitoring
        /// only from the next start, since only InitMonitorInfos reads it.
        /// </summary>
        private void SetBlackList()
        {
            ConvertibleAutoArbitrageBlackListViewModel dialogViewModel =
                new ConvertibleAutoArbitrageBlackListViewModel(this.BlackList);
            if(this.WindowManager.ShowDialog(dialogViewModel) == true)
            {
                this.BlackList = dialogViewModel.BlackList.ToList();
            }
        }

        private void Export()
        {
            ConvertibleAutoArbitrageExportViewModel dialogViewModel =
                new ConvertibleAutoArbitrageExportViewModel();
            // The dialog's result is not used.
            this.WindowManager.ShowDialog(dialogViewModel);
        }

        private void Refresh()
        {
            // Refreshes only the grid on the selected tab: index 0 for entrusts, any other index
            // for deals. IsIdle is false for the duration.
            this.IsIdle = false;
            if(this.CTabSelectedIndex == 0)
            {
                this.RefreshEntrustInfos();
            }
            else
            {
                this.RefreshDealInfos();
            }
            this.IsIdle = true;
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Checks on each tick whether the monitoring window has ended. Once Now passes EndTime
            // it performs the full stop, including withdrawal of open triggered orders.
            if(DateTime.Now > this.ParaTemplateInfo.EndTime)
            {
                lock(this.monitorLock)
                {
                    // Checking IsMonitoring under the lock stops a tick that races with
                    // ToggleMonitoring or OnClosed from stopping and withdrawing a second time.
                    if(this.IsMonitoring)
                    {
                        this.AddLog("停止监控", "-", "-");
                        this.Timer.Stop();
                        this.ConvertibleService.ConvertibleInfoUpdate -= new ConvertibleInfoEventHandler(this.ConvertibleService_ConvertibleInfoUpdate);
                        this.WithdrawAll();
                        this.IsMonitoring = false;
                    }
                }
            }
        }

        private void LoadParaTemplateInfo()
        {
            // Per-client settings take priority. Without them the system template is used, and the
            // user is prompted through the same dialog that SetParaCommand opens.
            ConfigItem configItem = this.Global.UserConfig.GetItem(string.Format(@"Convertible\{0}\ParaTemplateInfo", this.SecuUser.ClientId));                                                                                                
            if(configItem != null)
            {
                this.ParaTemplateInfo = new ConvertibleAutoArbitrageParaTemplateInfo(configItem);
                return;
            }
            
            configItem = this.Global.SystemConfig.GetItem(@"Convertible\ParaTemplateInfo");                                                                                           
            this.ParaTemplateInfo = new ConvertibleAutoArbitrageParaTemplateInfo(configItem);
            MessageBox.Info("未设定参数模版，请设定参数模版!", "套利设置");
            this.SetPara();
        }

        private void LoadBlackList()
        {
            // Each child item becomes one entry built from its ProdCode and MarketCode attributes
            // and its Name, appended to BlackList. With no saved item the list stays unchanged.
            ConfigItem configItem = this.Global.UserConfig.GetItem(string.Format(@"Convertible\{0}\BlackList", this.SecuUser.ClientId));                                                                                                
            if(configItem != null)
            {
                foreach(ConfigItem blackItem in configItem.Items)
                {
                    X.QuoteSnapshot quoteSnapshot = new X.QuoteSnapshot
                    {
                        ProdCode = blackItem.GetAttribute(@"ProdCode"),                                                                
                        MarketCode = blackItem.GetAttribute(@"MarketCode"),                                                            
                        Name = blackItem.Name
                    };
                    this.BlackList.Add(quoteSnapshot);
                }
            }
        }

        private void LoadTriggeredInfos()
        {
            // Triggered orders are stored per fund account, while the template and black list are
            // keyed by client id. A null load keeps the empty dictionary from the constructor.
            Dictionary<string, X.QuoteCode> dictionary = DataHelper.LoadUserToolJsonData<Dictionary<string, X.QuoteCode>>(
                string.Format(@"Convertible\{0}_TriggeredInfos", this.SecuUser.FundAccount), true, TypeNameHandling.None);
            if(dictionary != null)
            {
                this.TriggeredInfos = dictionary;
            }
        }

        private void StartProcessing()
        {
            // A single consumer means updates are handled one at a time in arrival order. The loop
            // ends only after OnClosed completes the queue.
            Task.Factory.StartNew(() =>
            {
                foreach(ConvertibleInfo info in this.infoQueue.GetConsumingEnumerable())
                {
                    try
                    {
                        this.ProcessConvertibleInfo(info);
                    }
                    catch(Exception ex)
                    {
                        // An exception from one update is passed to U.LogException and the loop
                        // moves to the next update, so one failure does not stop the consumer.
                        U.LogException(ex);
                    }
                }
            });
        }

        private void ProcessConvertibleInfo(ConvertibleInfo e)
        {
            lock(this.monitorLock)
            {
                // Updates queued just before a stop are discarded here.
                if(!this.IsMonitoring)
                {
                    return;
                }
                // Only bonds selected by InitMonitorInfos at the last start are acted on.
                if(this.MonitorInfos.Contains(e))
                {
                    DynamicPremiumRate rate = e.GetDynamicPremiumRate("DynamicPremiumRate");
                    // The rate registered under this name by InitMonitorInfos must be ready before
                    // its premium, bond price and stock price are used.
                    if(!rate.IsReady)
                    {
                        return;
                    }
                    var bondCode = e.BondCode;
                    var bondName = e.BondName;
                    var marketCode = e.BondCodeKey.MarketCode;
                    var exchangeType = e.ExchangeType;

                    var pr = rate.PremiumRate;
                    var bondPrice = rate.BondPrice;
                    var stockPrice = rate.StockPrice;

                    // Fetches the latest order this tool placed for the bond. It is used both to
                    // block a repeat buy and as the order to cancel.
                    var entrustInfo = this.GetEntrustInfo(bondCode, marketCode);
                    // Uses the same key format TriggerBuy builds: code "ABC" on market "M" gives
                    // "ABC|M".
                    var pendingKey = bondCode + "|" + marketCode;
                    bool buyPending;
                    lock(this.triggeredLock)
                    {
                        // A buy stays pending until its own order shows up in the local entrust data.
                        string pendingNo;
                        if(entrustInfo != null && this.pendingBuys.TryGetValue(pendingKey, out pendingNo) && pendingNo == entrustInfo.EntrustNo)
                        {
                            this.pendingBuys.Remove(pendingKey);
                        }
                        buyPending = this.pendingBuys.ContainsKey(pendingKey);
                    }

                    // With a threshold of -0.01, a rate of -0.015 takes the buy branch and -0.005
                    // takes the cancel branch. A rate equal to the threshold also buys.
                    if(pr.DoubleLessThanEquals(this.ParaTemplateInfo.PremiumRate))
                    {
                        // A buy is placed only when nothing is pending for the bond, its last
                        // triggered order is absent or has a status listed in EntrustStatus.wtzt,
                        // and the clock is still inside the window.
                        if(!buyPending && (entrustInfo == null || EntrustStatus.wtzt.Contains(entrustInfo.EntrustStatus)) &&
                            this.IsInMonitorTime(DateTime.Now))
                        {
                            var msg = $"触发溢价卖出:{bondPrice},{pr.ToString("0.00%")},{stockPrice}";
                            this.AddLog(msg, bondCode, bondName);
                            lock(this.triggeredLock)
                            {
                                // A null value marks the bond pending before TriggerBuy runs. Null
                                // never equals an entrust number, so the check above keeps the
                                // bond pending until TriggerBuy stores the real number or removes
                                // the key on failure.
                                this.pendingBuys[pendingKey] = null;
                            }
                            this.TriggerBuy(bondCode, bondName, marketCode, exchangeType, bondPrice);
                        }
                    }
                    else
                    {
                        // Above the threshold, the bond's last triggered order is withdrawn if it
                        // can still be cancelled. A later drop back to the threshold can buy again
                        // once that order's status is in EntrustStatus.wtzt.
                        if(entrustInfo != null && entrustInfo.CanCancel)
                        {
                            var msg = $"溢价撤单:{pr.ToString("0.00%")},{this.GetEntrustNoView(entrustInfo.EntrustNo)}";
                            this.AddLog(msg, bondCode, bondName);
                            this.CancelEntrust(entrustInfo, bondCode, bondName);
                        }
                    }
                }
            }
        }

        private void InitMonitorInfos()
        {
            this.MonitorInfos.Clear();
            // Starts from the service's bonds whose IsInTime is true. It skips black-listed bonds
            // and, with CodeReject on, bonds whose underlying stock moved too far, then adds the
            // rest.
            foreach(ConvertibleInfo convertibleInfo in this.ConvertibleService.GetConvertibleInfos(c => c.IsInTime))
            {
                // A black list entry matches when its product code equals the bond's and its
                // market code, converted to an exchange type, equals the bond's exchange type.
                if(this.BlackList.FirstOrDefault(i => i.ProdCode == convertibleInfo.BondCodeKey.ProdCode && MarketExchangeTypeHelper.MarketCodeToExchangeType(i.MarketCode) == convertibleInfo.ExchangeType) == null)
                {
                    if(this.ParaTemplateInfo.CodeReject)
                    {
                        // The window start counts calendar days back from today: a TradeDayCount
                        // of 5 moves back 4 days, formatted as a yyyyMMdd integer.
                        int beginDate =
                            (DateTime.Today.AddDays(0 - this.ParaTemplateInfo.TradeDayCount + 1))
                            .ToString("yyyyMMdd")
                            .CastTo(0);
                        // Only the first k-line returned from that start is used, and its
                        // PreClosePrice is the base of the move.
                        var kLineInfo =
                            QuoteHelper.GetKLineByOffset(convertibleInfo.StockCodeKey.ProdCode,
                                convertibleInfo.StockCodeKey.MarketCode, X.KLinePeriod.Day, beginDate, -1, 1,
                                X.SearchDirection.Forward).FirstOrDefault();
                        // A stock with no k-line data passes this filter.
                        if(kLineInfo != null)
                        {
                            decimal preClose = kLineInfo.PreClosePrice;
                            // Compares the current snapshot's PreClose with that base. For
                            // example, 11 against 10 gives 0.10, and the bond is skipped when
                            // UpDownPercent is 0.08.
                            var ud =
                                (QuoteHelper.GetSnapshot(convertibleInfo.StockCodeKey.ProdCode,
                                    convertibleInfo.StockCodeKey.MarketCode).PreClose -
                                 preClose) / preClose;
                            if(((double)ud).DoubleGreaterThan(this.ParaTemplateInfo.UpDownPercent))
                            {
                                continue;
                            }
                        }
                    }
                    // Registers the rate to use the Buy1 and Sell1 levels, under the name
                    // ProcessConvertibleInfo reads back.
                    convertibleInfo.SetDynamicPremiumRateParam("DynamicPremiumRate", Handicap.Buy1, Handicap.Sell1);
                    this.MonitorInfos.Add(convertibleInfo);
                }
            }
        }

        private void ConvertibleService_ConvertibleInfoUpdate(ConvertibleInfo convertibleInfo)
        {
            // Runs on whatever thread the service raises the event on and only enqueues, so the
            // event source never waits on order calls.
            if(this.IsMonitoring)
            {
                this.infoQueue.Add(convertibleInfo);
            }
        }

        private EntrustQryResponse GetEntrustInfo(string stockCode, string marketCode)
        {
            var entrustNo = string.Empty;
            lock(this.triggeredLock)
            {
                // Takes the last matching entry in the dictionary's enumeration order, then
                // recovers its entrust number by finding the entry that holds that same value.
                var value = this.TriggeredInfos.Values.LastOrDefault(v => v.ProdCode == stockCode && v.MarketCode == marketCode);
                if(value != null)
                {
                    entrustNo = this.TriggeredInfos.First(i => i.Value == value).Key;
                }
            }
            // Returns null when the bond has no triggered order or when that order is not yet in
            // the local entrust data.
            if(!string.IsNullOrEmpty(entrustNo))
            {
                return this.SecuUser.TradeData.EntrustDictionary.Values.FirstOrDefault(e => e.EntrustNo == entrustNo);
            }

           
            return null;
        }


        /// <summary>
        /// This is async void, so it runs on past its first await after the monitor lock is
        /// released. ProcessConvertibleInfo therefore keeps the bond pending until this order
        /// appears in the local entrust data.
        /// </summary>
        private async void TriggerBuy(string stockCode, string stockName, string marketCode, string exchangeType, double entrustPrice)
        {
            var amountStep = TradeHelperBase.GetAmountUnitStep(CONVERTIBLE_BOND, exchangeType, this.SecuUser.NodeType);
            // The order size in units is the template's EntrustAmount divided by the
            // convertible-bond amount step for the exchange and node type. For example, 1000 with
            // a step of 10 gives 100.
            var amount = this.ParaTemplateInfo.EntrustAmount / amountStep;

            // At limit-up the size is replaced by the enable-buy quantity at the trigger price. If
            // that query fails, the computed size is kept and only a log line is added.
            if(QuoteHelper.IsLimitUp(QuoteHelper.GetSnapshot(stockCode,
                marketCode)))
            {
                var reply = await this.QueryEnableBuyAsync(stockCode, exchangeType, entrustPrice);
                if(reply.HasError)
                {
                    var entrustMsg = $"可买查询失败:{reply.ErrorInfo}";
                    this.AddLog(entrustMsg, stockCode, stockName);
                }
                else
                {
                    amount = reply.Response.EnableBuyAmount;
                }
            }

            // The order is sent at the bond price the rate was computed from, with EntrustBs '1'.
            var reply1 = await this.EntrustAsync(stockCode, exchangeType, entrustPrice, amount, '1');
            if(reply1.HasError)
            {
                var entrustMsg = $"委托失败:{entrustPrice},{amount},{reply1.ErrorInfo}";
                this.AddLog(entrustMsg, stockCode, stockName);
                lock(this.triggeredLock)
                {
                    // Removing the pending key lets the next qualifying update try again.
                    this.pendingBuys.Remove(stockCode + "|" + marketCode);
                }
                return;
            }
            else
            {
                string entrustNo = reply1.Response.EntrustNo;
                var entrustMsg = $"触发成功:{this.GetEntrustNoView(entrustNo)},{entrustPrice},{amount}";
                this.AddLog(entrustMsg, stockCode, stockName);
                // Both maps are updated in one lock, so ProcessConvertibleInfo never sees the
                // number in one map but not the other. Dictionary.Add throws if the entrust number
                // is already a key.
                lock(this.triggeredLock)
                {
                    X.QuoteCode quoteCode = new X.QuoteCode
                    {
                        ProdCode = stockCode,
                        MarketCode = marketCode,
                    };
                    this.TriggeredInfos.Add(entrustNo, quoteCode);
                    this.pendingBuys[stockCode + "|" + marketCode] = entrustNo;
                }
            }
        }
    

     private async void CancelEntrust(EntrustQryResponse entrustInfo, string bondCode, string bondName)
        {
            // Only the outcome is logged. The order stays in TriggeredInfos either way, so its
            // status later decides whether a new buy is allowed.
            var reply = await this.WithdrawAsync(entrustInfo);
            if(reply.HasError)
            {
                // Line breaks in the error text become spaces and trailing whitespace is trimmed
                // before logging.
                var entrustMsg = $"撤单失败:{this.GetEntrustNoView(entrustInfo.EntrustNo)},{reply.ErrorInfo.Replace("\r\n", " ").TrimEnd()}";
                this.AddLog(entrustMsg, bondCode, bondName);
                return;
            }
            else
            {
                var entrustMsg = $"撤单成功:{this.GetEntrustNoView(entrustInfo.EntrustNo)}";
                this.AddLog(entrustMsg, bondCode, bondName);
            }
        }
    

     private async void WithdrawAll()
        {
            var list = new List<EntrustQryResponse>();
            lock(this.triggeredLock)
            {
                // The candidates are copied under triggeredLock because CanWithdrawTriggered reads
                // TriggeredInfos.
                list = this.SecuUser.TradeData.EntrustDictionary.Values.Where(this.CanWithdrawTriggered).ToList();
            }
            // With no cancellable triggered order, no request is sent and nothing is logged.
            if(list.Count > 0)
            {
                // All orders go out in one batch built by CreateWithdrawRequest, and a single log
                // line reports the result for the whole batch.
                var reply = await this.SecuUser.BatchWithdraw(list.Select(this.CreateWithdrawRequest).ToList());
                if(reply.HasError)
                {
                    this.AddLog($"撤消监控交易失败:{reply.ErrorInfo.Replace("\r\n", " ").TrimEnd()}");
                }
                else
                {
                    this.AddLog($"撤消监控交易成功");
                }
            }
        }
        

     private async void HandleDealReturn(DealReturn dealReturn)
        {
            lock(this.triggeredLock)
            {
                // Only deals of orders this tool placed are processed. The check holds
                // triggeredLock, and the lock is released before any await.
                if(!this.TriggeredInfos.ContainsKey(dealReturn.EntrustNo))
                {
                    return;
                }
            }
            var entrustMsg = string.Empty;
            var stockCode = dealReturn.StockCode;
            var exchangeType = dealReturn.ExchangeType;
            // The whole dealt amount of this return is converted, so several partial deals produce
            // several conversion orders.
            var bondAmount = dealReturn.BusinessAmount;
            var bondPrice = dealReturn.BusinessPrice;
            var stockName = MarketExchangeTypeHelper.GetStockName(stockCode, exchangeType);
            string entrustStockCode = stockCode;
            // On Shanghai ("1") the conversion order must use the bond's conversion code
            // instead of its own code. A bond that ConvertibleService does not know is only logged
            // and skipped.
            if(exchangeType == Bribebex.TradeApi.ExchangeType.Sse)
            {
                ConvertibleInfo c = ConvertibleService.GetConvertibleInfo(stockCode, exchangeType);
                if(c == null)
                {
                    entrustMsg = $"非标的可转债";
                    this.AddLog(entrustMsg, stockCode, stockName);
                    return;
                }
                entrustStockCode = c.ConvertCode;
            }
            var reply = await this.ConvertAsync(entrustStockCode, exchangeType, bondAmount);
            // If the conversion fails, the follow-up sell is skipped.
            if(reply.HasError)
            {
                entrustMsg = $"委托失败,{reply.ErrorInfo}";
                this.AddLog(entrustMsg, stockCode, stockName);
                return;
            }
            else
            {
                entrustMsg = $"挂卖：{bondAmount}";
                this.AddLog(entrustMsg, stockCode, stockName);
            }

            // With AutoSell on, a sell of the same amount is placed at the deal price plus
            // SellIncreasedValue, e.g. 110.5 plus 0.2 gives 110.7. It always uses the bond code,
            // not the conversion code.
            if(this.ParaTemplateInfo.AutoSell)
            {
                var newPrice = bondPrice + this.ParaTemplateInfo.SellIncreasedValue;
                var reply1 = await this.EntrustAsync(stockCode, exchangeType, newPrice, bondAmount, '2');
                if(reply1.HasError)
                {
                    entrustMsg = $"补挂失败:{newPrice},{bondAmount},{reply1.ErrorInfo}";
                    this.AddLog(entrustMsg, stockCode, stockName);
                }
                else
                {
                    string entrustNo = reply1.Response.EntrustNo;
                    entrustMsg = $"补挂成功:{this.GetEntrustNoView(entrustNo)},{newPrice},{bondAmount}";
                    this.AddLog(entrustMsg, stockCode, stockName);
                }
            }
        }
        

     private async Task<Reply<EntrustResponse>> EntrustAsync(string stockCode, string exchangeType, double entrustPrice, int entrustAmount, char entrustBS)
        {
            // Builds the order with EntrustProp "0", the tool's entrust way, TradeMenuId as source
            // and the operator station. The direction comes from the caller's EntrustBs.
            var request = new EntrustRequest(this.SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, this.SecuUser),
                StockCode = stockCode,                                          
                ExchangeType = exchangeType,
                EntrustPrice = entrustPrice,
                EntrustAmount = entrustAmount,
                EntrustBs = entrustBS,
                EntrustProp = "0",                                                
                PtEntrustSrc = this.TradeMenuId,
                OpStation = this.GetOpStation(this.SecuUser)
            };
            return await this.SecuUser.Api.Entrust(request);
        }

     private async Task<Reply<EnableBuyQryResponse>> QueryEnableBuyAsync(string stockCode, string exchangeType, double entrustPrice)
        {
            // Asks how much can be bought at the given price; TriggerBuy uses the reply's
            // EnableBuyAmount at limit-up.
            var request = new EnableBuyQryRequest(this.SecuUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = entrustPrice,
                PtEntrustSrc = this.TradeMenuId
            };
            return await this.SecuUser.Api.QueryEnableBuy(request);
        }
       
     private async Task<Reply<EntrustResponse>> ConvertAsync(string stockCode, string exchangeType, int amount)
        {
            // Sends the conversion as an entrust with EntrustBs '2', EntrustProp "W" and a fixed
            // price of 1; callers pass only code, exchange and amount.
            var request = new EntrustRequest(this.SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, this.SecuUser),
                StockCode = stockCode,                                          
                ExchangeType = exchangeType,
                EntrustAmount = amount,
                EntrustPrice = 1,
                EntrustBs = '2',
                EntrustProp = "W",                                                
                PtEntrustSrc = this.TradeMenuId,
                OpStation = this.GetOpStation(this.SecuUser)
            };
            return await this.SecuUser.Api.Entrust(request);
        }
        

     private async Task<Reply<WithdrawResponse>> WithdrawAsync(EntrustQryResponse entrustInfo)
        {
            var request = new WithdrawRequest(this.SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, this.SecuUser),
                EntrustNo = entrustInfo.EntrustNo,
                EntrustProp = "7|W".Contains(entrustInfo.EntrustProp) ? string.Empty : entrustInfo.EntrustProp,
                ExchangeType = entrustInfo.ExchangeType,
                PtEntrustSrc = this.TradeMenuId,
                OpStation = this.GetOpStation(this.SecuUser)
            };
            // Unlike the order calls, which use SecuUser.Api, this request goes through
            // SecuUser.SecuApiService.
            return await this.SecuUser.SecuApiService.Withdraw(request);
        }

       
     private void SaveParaTemplateInfo()
        {
            // Nothing is saved when no template has been loaded.
            if(this.ParaTemplateInfo != null)
            {
                ConfigItem configItem = this.ParaTemplateInfo.ChangeToConfigItem();
                string key = string.Format(@"Convertible\{0}\ParaTemplateInfo", this.SecuUser.ClientId);                                                                                               
                this.Global.UserConfig.SetConfigItem(key, configItem);
            }
        }

        private void SaveBlackList()
        {
            string key = string.Format(@"Convertible\{0}\BlackList", this.SecuUser.ClientId);                                                                                                
            // The saved item is rebuilt from scratch, so an empty black list overwrites any
            // earlier one with an item that has no children.
            ConfigItem configItem = new ConfigItem();
            foreach(var n in this.BlackList)
            {
                ConfigItem item = new ConfigItem();
                item.SetAttribute(@"ProdCode", n.ProdCode);                                                                
                item.SetAttribute(@"MarketCode", n.MarketCode);                                                            
                item.Name = n.Name;
                configItem.Items.Add(item);
            }
            this.Global.UserConfig.SetConfigItem(key, configItem);
        }

        private void SaveTriggeredInfos()
        {
            // Writes to the same per-fund-account path LoadTriggeredInfos reads, so entrust
            // numbers survive a restart and their deal returns are still handled.
            DataHelper.SaveUserToolJsonData(string.Format(@"Convertible\{0}_TriggeredInfos", this.SecuUser.FundAccount), this.TriggeredInfos,  TypeNameHandling.None, 0);
        }

        private bool IsInMonitorTime(DateTime dt)
        {
            // Both ends are inclusive, and the full DateTime values are compared, dates included.
            return dt >= this.ParaTemplateInfo.BeginTime && dt <= this.ParaTemplateInfo.EndTime;
        }

        private void AddLog(string msg, string stockCode = "-", string stockName = "-")
        {
            // The queue consumer, the timer and async continuations all log here, so additions to
            // LogInfos are serialized by logLock. Tool-wide entries use the "-" defaults for code
            // and name.
            var item = new ConvertibleAutoArbitrageLogInfo(DateTime.Now, stockCode, stockName, msg);
            lock(this.logLock)
            {
                this.LogInfos.Add(item);
            }
        }

        private void RefreshEntrustInfos()
        {
            // Rebuilds EntrustInfos from the local entrust data, keeping only orders whose numbers
            // are in TriggeredInfos. An exception while building leaves the previous collection in
            // place.
            lock(this.triggeredLock)
            {
                try
                {
                    this.EntrustInfos = new ObservableCollection<EntrustQryResponse>(
                        this.SecuUser.TradeData.EntrustDictionary.Values.Where(this.IsTriggeredEntrust));
                }
                catch(Exception)
                {

                }
            }
        }

        private void RefreshDealInfos()
        {
            // Same rebuild as RefreshEntrustInfos, applied to the local deal data and DealInfos.
            lock(this.triggeredLock)
            {
                try
                {
                    this.DealInfos = new ObservableCollection<DealQryResponse>(
                        this.SecuUser.TradeData.DealDictionary.Values.Where(this.IsTriggeredDeal));
                }
                catch(Exception)
                {

                }
            }
        }
        #endregion Methods

        /// <summary>
        /// Serializes monitoring start, stop and end-time stop with the handling of each queued
        /// update.
        /// </summary>
        private readonly object monitorLock = new object();

        /// <summary>
        /// Guards TriggeredInfos and pendingBuys across the consumer, async order continuations and
        /// message handlers.
        /// </summary>
        private readonly object triggeredLock = new object();

        /// <summary>
        /// Guards additions to LogInfos.
        /// </summary>
        private readonly object logLock = new object();
        

/// <summary>
/// An order is withdrawn at shutdown only if it can still be cancelled and was placed by this tool.
/// </summary>
private bool CanWithdrawTriggered(EntrustQryResponse t)
        {
            return t.CanCancel && this.TriggeredInfos.ContainsKey(t.EntrustNo);
        }

        
/// <summary>
/// Copies the entrust number, EntrustProp and exchange type from the order unchanged and tags the
/// request with TradeMenuId.
/// </summary>
private WithdrawRequest CreateWithdrawRequest(EntrustQryResponse v)
        {
            WithdrawRequest r = new WithdrawRequest(this.SecuUser)
            {
                EntrustNo = v.EntrustNo,
                EntrustProp = v.EntrustProp,
                ExchangeType = v.ExchangeType
            };
            r.PtEntrustSrc = this.TradeMenuId;
            return r;
        }

        /// <summary>
        /// Filters the entrust grid to orders whose numbers are in TriggeredInfos; IsTriggeredDeal
        /// does the same for deals.
        /// </summary>
        private bool IsTriggeredEntrust(EntrustQryResponse t)
        {
            return this.TriggeredInfos.ContainsKey(t.EntrustNo);
        }

        private bool IsTriggeredDeal(DealQryResponse t)
        {
            return this.TriggeredInfos.ContainsKey(t.EntrustNo);
        }

        /// <summary>
        /// Filled by ConvertibleService_ConvertibleInfoUpdate, drained by the single consumer in
        /// StartProcessing, and completed by OnClosed.
        /// </summary>
        private readonly BlockingCollection<ConvertibleInfo> infoQueue =
            new BlockingCollection<ConvertibleInfo>();

        /// <summary>
        /// Keyed by code|market of a bond with a buy in flight. The value is null until TriggerBuy
        /// gets an entrust number; the entry is removed once that order appears in local entrust
        /// data or when the entrust call fails.
        /// </summary>
        private readonly Dictionary<string, string> pendingBuys = new Dictionary<string, string>();
    }
}
