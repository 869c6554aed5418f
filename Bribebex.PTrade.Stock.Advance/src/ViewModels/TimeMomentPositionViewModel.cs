/*
 * Runs a timed, rule-based sell monitor over the positions of every secu user in
 * MultiAccountService. A 500 ms timer checks whether the current time of day lies strictly between
 * StartTime and StopTime, and starts or stops a 2000 ms timer to match. That second timer queries
 * positions and refreshes PositionInfos. For each eligible position it places sell entrusts when
 * the profit band, the loss band or the drawdown-from-high rule is met. Each sell is raised
 * through OnEntrustEvent and registered with DataService, which UpdateParam must create before any
 * sell is sent. Settings are read from config in the constructor, edited through a dialog and
 * saved when the plugin closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Timers;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Linq;
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// MEF export under the name "TimeMomentPositionViewModel" as an IPlugin. NonShared gives each
    /// import its own instance, so each one has its own timers and settings.
    /// </summary>
    [Export("TimeMomentPositionViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TimeMomentPositionViewModel : QueryPlugin, IQueryPositionPlugin
    {
        /// <summary>
        /// Fires every 2000 ms once started and runs the position scan. Only the window check in
        /// OnTradeTimerOnElapsed starts it; OnIsRunChanged and OnClosed also stop it.
        /// </summary>
        private Timer tradeTimer;
        /// <summary>
        /// Fires every 500 ms while IsRun is on and decides whether the current time falls inside
        /// the trading window.
        /// </summary>
        private Timer queryTimer;
        /// <summary>
        /// Holds 1 while a scan is in progress and 0 otherwise. It is set and cleared with
        /// Interlocked.Exchange so overlapping timer ticks cannot both enter the scan.
        /// </summary>
        private int isQuerying;

        /// <summary>
        /// Raised once per sell entrust sent, on the timer thread that ran the scan, carrying the
        /// text built in SendSellEntrust.
        /// </summary>
        public event OnEntrustDelegate OnEntrustEvent;
        public delegate void OnEntrustDelegate(SwerveTradeMessage msg);

        public bool IsRun
        {
            get => GetValue(() => IsRun);
            // Passes OnIsRunChanged to SetValue, so switching this flag is what starts or stops
            // the timers.
            set => SetValue(() => IsRun, value, OnIsRunChanged);
        }
        /// <summary>
        /// True while tradeTimer is meant to be running, that is, after the time check found the
        /// current time inside the window.
        /// </summary>
        public bool RunStatus
        {
            get => GetValue(() => RunStatus);
            set => SetValue(() => RunStatus, value);

        }

        public bool IsUseProfitPct { get; set; }

        /// <summary>
        /// Profit band in percent, compared against ProfitRatio: a position sells when
        /// MinProfitChangePct &lt;= ProfitRatio &lt;= MaxProfitChangePct.
        /// </summary>
        public double MinProfitChangePct { get; set; }
        public double MaxProfitChangePct { get; set; }
        public double ProfitSellPct { get; set; }

        public bool IsUseLossPct { get; set; }
        /// <summary>
        /// Loss band given as positive numbers and negated at the check. With Min 3 and Max 8, a
        /// ProfitRatio of -5 is inside the band.
        /// </summary>
        public double MinLossChangePct { get; set; }
        public double MaxLossChangePct { get; set; }
        public double LossSellPct { get; set; }

        public bool IsUseWithPct { get; set; }

        /// <summary>
        /// Drawdown threshold in percent of the previous close, measured from the day's high down
        /// to the last price.
        /// </summary>
        public double MaxWithdrawPct { get; set; }
        public double WithdrawSellPct { get; set; }

        public Handicap PriceProp { get; set; }
        /// <summary>
        /// Number of price steps subtracted from the chosen handicap price when pricing a sell.
        /// </summary>
        public int PriceOffset { get; set; }
        public bool IsUpPriceSell { get; set; }

        /// <summary>
        /// Created in UpdateParam. SendSellEntrust registers every request id with it, so
        /// UpdateParam must run before the first sell.
        /// </summary>
        public PluginDataService DataService { get; set; }

        public DateTime StartTime
        {
            get => GetValue(() => StartTime);
            set => SetValue(() => StartTime, value);
        }

        public DateTime StopTime
        {
            get => GetValue(() => StopTime);
            set => SetValue(() => StopTime, value);
        }

        public ObservableCollection<PositionQryResponse> PositionInfos
        {
            get => GetValue(() => PositionInfos);
            set => SetValue(() => PositionInfos, value);
        }

        public TimeMomentPositionViewModel()
        {
            PositionInfos = new ObservableCollection<PositionQryResponse>();

            // queryTimer drives the window check in OnTradeTimerOnElapsed, and tradeTimer drives
            // the scan through OnPositionTimerElapsed.
            queryTimer = new Timer{Interval = 500};
            queryTimer.Elapsed += OnTradeTimerOnElapsed;
            tradeTimer = new Timer {Interval = 2000};
            tradeTimer.Elapsed += OnPositionTimerElapsed;
            // Runs after both timers exist, because setting IsRun here goes through the
            // OnIsRunChanged callback path, which uses them.
            ReadConfig();
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // Restarts only the window check; the window check starts tradeTimer once the time is
            // inside the window.
            if (IsRun)
                queryTimer.Start();
        }

        public override void OnClosed()
        {
            // Settings edited in the dialog reach config only here.
            SaveConfig();
            tradeTimer.Stop();
            queryTimer.Stop();
            RunStatus = false;
            base.OnClosed();
        }

        public override void UpdateParam(object param)
        {
            base.UpdateParam(param);
            var json = param.ToString();
            // Replaces any previous DataService with one built from the parameter's string form.
            DataService = PluginDataService.Create(json);
        }


        public ICommand SellSetCommand => new DelegateCommand(OnSellSet);

        /// <summary>
        /// Copies the current settings into the dialog model and copies them back only when
        /// DialogResult is true. Cancelling leaves every setting as it was.
        /// </summary>
        private void OnSellSet()
        {
            var viewmodel = new TimeMomentumSellSetViewModel
            {

                MinProfitChangePct = MinProfitChangePct,
                MaxProfitChangePct = MaxProfitChangePct,
                MinLossChangePct = MinLossChangePct,
                MaxLossChangePct = MaxLossChangePct,
                MaxWithdrawPct = MaxWithdrawPct,

                ProfitSellPct = ProfitSellPct,
                LossSellPct = LossSellPct,
                WithdrawSellPct = WithdrawSellPct,
                PriceProp = PriceProp,
                IsUpPriceSell = IsUpPriceSell,

                IsUseProfitPct = IsUseProfitPct,
                IsUseLossPct = IsUseLossPct,
                IsUseWithPct = IsUseWithPct,
                PriceOffset=PriceOffset,

            };

            WindowManager.ShowDialog(viewmodel);
            if (viewmodel.DialogResult == true)
            {
                MinProfitChangePct = viewmodel.MinProfitChangePct;
                MaxProfitChangePct = viewmodel.MaxProfitChangePct;
                MinLossChangePct = viewmodel.MinLossChangePct;
                MaxLossChangePct = viewmodel.MaxLossChangePct;
                MaxWithdrawPct = viewmodel.MaxWithdrawPct;

                ProfitSellPct = viewmodel.ProfitSellPct;
                LossSellPct = viewmodel.LossSellPct;
                WithdrawSellPct = viewmodel.WithdrawSellPct;
                PriceProp = viewmodel.PriceProp;
                IsUpPriceSell = viewmodel.IsUpPriceSell;

                IsUseProfitPct = viewmodel.IsUseProfitPct;
                IsUseLossPct = viewmodel.IsUseLossPct;
                IsUseWithPct = viewmodel.IsUseWithPct;
                PriceOffset = viewmodel.PriceOffset;

            }
        }

        /// <summary>
        /// The window is exclusive at both ends and compares time of day only, so the dates in
        /// StartTime and StopTime are ignored. If StartTime's time of day is not earlier than
        /// StopTime's, the scan never starts.
        /// </summary>
        private void OnTradeTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            if (!this.RunStatus)
            {
                if (DateTime.Now.TimeOfDay > this.StartTime.TimeOfDay)
                {
                    if (DateTime.Now.TimeOfDay < this.StopTime.TimeOfDay)
                    {

                        // Returns right after starting, so the stop check below applies from the
                        // next tick on.
                        this.RunStatus = true;
                        this.tradeTimer.Start();
                        return;
                    }
                }

            }
            // Example: with a 09:30–15:00 window, any tick at 09:30:00 or earlier, or at 15:00:00
            // or later, turns off both RunStatus and tradeTimer, even if they were already off.
            if (DateTime.Now.TimeOfDay <= this.StartTime.TimeOfDay || DateTime.Now.TimeOfDay >= this.StopTime.TimeOfDay)
            {
                RunStatus = false;
                tradeTimer.Stop();
           
            }
        }

        private void OnPositionTimerElapsed(object sender, ElapsedEventArgs e)
        {
          
            QueryPositionInfo();
        }

        /// <summary>
        /// async void: a tick that arrives while a previous scan is still running is skipped, and
        /// exceptions are not observed by the timer. The scan runs on a timer thread, not the UI
        /// thread.
        /// </summary>
        private async void QueryPositionInfo()
        {
            // Exchange returns the old value, so only the caller that flips 0 to 1 goes on.
            if (System.Threading.Interlocked.Exchange(ref isQuerying, 1) == 1)
                return;
            try
            {
            // Accounts are queried one after another. An account whose reply is null, is not a
            // Reply<PositionQryResponse>, or has an error contributes no rows and no sells.
            var secuUsers = MultiAccountService.Instance.MultiSecuUsers.ToList();
            var rets = new List<PositionQryResponse>();
            foreach (var user in secuUsers)
            {
                var secuUser = user as SecuUser;
                var reply = await secuUser.TradeData.QueryPositionInfo() as Reply<PositionQryResponse>;
                if (reply == null || reply.HasError)
                    continue;

                foreach (var item in reply.Result)
                {
                    // Every returned position goes into the displayed list before filtering, so
                    // skipped positions still appear.
                    rets.Add(item);

                    // Skips positions with nothing available, positions whose entrusted and actual
                    // sell amounts differ, and positions whose StockType is not contained in "1".
                    if (item.EnableAmount == 0 || item.EntrustSellAmount != item.RealSellAmount || !"1".Contains(item.StockType))
                        continue;

                    var snapshot = QuoteHelper.GetSnapshot(item.StockCode,
                        MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType));
                    if (snapshot == null) {
                        LogHelper.LogInfo($"{item.StockCode}没拿到快照行情。",null);
                        continue;
                    }
             
                    // With IsUpPriceSell on, a position at limit up is not sold by any of the
                    // three rules.
                    if (IsUpPriceSell && QuoteHelper.IsLimitUp(snapshot))
                        continue;
                    double priceStep =
                         TradeHelper.GetPriceStep(item.StockType, item.ExchangeType, secuUser.NodeType);

                    int amountStep = TradeHelper.GetAmountStep(item.StockType, item.ExchangeType,
                        secuUser.NodeType,"");
                    double cs = item.ProfitRatio;
                    //止盈卖出
                    if (IsUseProfitPct && cs >= MinProfitChangePct && cs <= MaxProfitChangePct)
                    {
                        // Rounds down to whole steps. EnableAmount 1500 at ProfitSellPct 50 gives
                        // 750, and with an amountStep of 100 that becomes 750 / 100 * 100 = 700.
                        var sellAmount = ((int)(item.EnableAmount * ProfitSellPct / 100) / amountStep) * amountStep;
                        // The continue here also skips the loss and drawdown checks for this
                        // position, not only this sell.
                        if (sellAmount == 0)
                        {
                            LogHelper.LogInfo($"{secuUser.FundAccount}[{item.StockCode}],时刻持仓ViewCs不做单，可用数量不足。",
                                TypeC.SbCnhjulv1P8NEiptuH(137180));
                            continue;
                        }

                        var newId = RequestId.New();

                        // Example: a handicap price of 10.00, PriceOffset 2 and priceStep 0.01
                        // give 9.98.
                        double price = QuoteHelper.GetHandicapPrice(snapshot, PriceProp) - PriceOffset * priceStep;

                        SendSellEntrust(item, secuUser, sellAmount, newId, price, TypeC.SbCnhjulv1P8NEiptuH(137222));
                    }



					//动态止损卖出
                    if ((IsUseLossPct && cs >= -MaxLossChangePct && cs <= -MinLossChangePct))
                    {

                        // The profit and loss checks are independent. If their bands overlap, one
                        // position can get two sells in the same pass, both sized from the same
                        // EnableAmount.
                        var sellAmount = ((int)(item.EnableAmount * LossSellPct / 100) / amountStep) * amountStep;
                        if (sellAmount == 0)
                        {
                            LogHelper.LogInfo($"{secuUser.FundAccount}[{item.StockCode}],时刻持仓ViewCs不做单，可用数量不足。",
                                TypeC.SbCnhjulv1P8NEiptuH(137180));
                            continue;
                        }

                        var newId = RequestId.New();
                        double price = QuoteHelper.GetHandicapPrice(snapshot, PriceProp) - PriceOffset * priceStep;

                        SendSellEntrust(item, secuUser, sellAmount, newId, price, TypeC.SbCnhjulv1P8NEiptuH(137262));
                    }
                    // Guards the drawdown division. The profit and loss sells above have already
                    // been sent by this point.
                    if (snapshot.PreClose == 0)
                    {
                        LogHelper.LogInfo($"{secuUser.FundAccount}-{snapshot.ProdCode}-{snapshot.PreClose}");
                        continue;
                    }
					
					//动态回撤止盈
                    var vaSe = (double)((snapshot.HighPrice - snapshot.LastPrice) / snapshot.PreClose) * 100;
                    // vaSe is (HighPrice - LastPrice) / PreClose * 100. PreClose 10, High 11 and
                    // Last 10.5 give 5, which sells when MaxWithdrawPct is below 5.
                    if (IsUseWithPct && vaSe > MaxWithdrawPct)
					{
                        var sellAmount = ((int)(item.EnableAmount * WithdrawSellPct / 100) / amountStep) * amountStep;
                        if (sellAmount == 0)
                        {
                            LogHelper.LogInfo($"{secuUser.FundAccount}[{item.StockCode}],时刻持仓ViewCs不做单，可用数量不足。",
                                TypeC.SbCnhjulv1P8NEiptuH(137180));
                            continue;
                        }

                        
                        LogHelper.LogInfo(
                            $"{item.StockCode}当前回撤比例{ vaSe},设定比例{MaxWithdrawPct},昨收{snapshot.PreClose},最高{snapshot.HighPrice},最新价{snapshot.LastPrice}");
                        
                        double price = QuoteHelper.GetHandicapPrice(snapshot, PriceProp) - PriceOffset * priceStep;
                        var newId = RequestId.New();

                        SendSellEntrust(item, secuUser, sellAmount, newId, price, TypeC.SbCnhjulv1P8NEiptuH(137466),
                            string.Format(TypeC.SbCnhjulv1P8NEiptuH(137474), vaSe, MaxWithdrawPct, snapshot.PreClose,
                                snapshot.HighPrice, snapshot.LastPrice));
                    }
                }



            }


            // The whole collection is replaced from the timer thread rather than edited in place,
            // so accounts skipped in this pass vanish from it.
            PositionInfos = new ObservableCollection<PositionQryResponse>(rets);
            }
            finally
            {
                // Cleared in finally so that an exception in the scan does not leave every later
                // tick skipped.
                System.Threading.Interlocked.Exchange(ref isQuerying, 0);
            }
        }

        /// <summary>
        /// Sends the sell without awaiting the entrust, then raises OnEntrustEvent and registers
        /// the id with DataService. It returns the id it was given.
        /// </summary>
        private int SendSellEntrust(PositionQryResponse item, SecuUser secuUser, int sellAmount, int newId, double price, string triggerName, string remark = "")
        {

            
            var entrustProp = TypeC.SbCnhjulv1P8NEiptuH(31488);
            // For this handicap choice the computed price is replaced by 1, and a different
            // entrust property string is sent.
            if (PriceProp == Handicap.FivePaiYiJiaBuyPrice)
            {
                price = 1;
                entrustProp = TypeC.SbCnhjulv1P8NEiptuH(51672);
            }
            var entrustRequest = new EntrustRequest(secuUser)
            {
                ExchangeType = item.ExchangeType,
                StockCode = item.StockCode,
                StockName = item.StockName,
                EntrustAmount = sellAmount,
                EntrustPrice = price,
                EntrustBs = EntrustBs.Sell,
                EntrustProp = entrustProp,
                PtEntrustSrc = this.TradeMenuId

            };
            // Not awaited, so the message and the registration below happen before any response
            // arrives.
            secuUser.Api.EntrustAsync(entrustRequest, newId);

            var newMessage = new SwerveTradeMessage
            {
                InitTime = DateTime.Now.ToString(TypeC.SbCnhjulv1P8NEiptuH(43876)),
                Message =
                string.Format("{0}触发{1},买入{2}[{3}],收益率:[{4}],数量:{5},价格：{6}{7}",
                secuUser.FundAccount, triggerName, item.StockCode, item.StockName, item.ProfitRatio,
                sellAmount, price, remark),
                RequestId = newId,
                EntrustPrpo = entrustProp,
                ExchangeType = item.ExchangeType,
                FundAccount = secuUser.FundAccount,
            };
            OnEntrustEvent?.Invoke(newMessage);
            DataService.AddRequest(secuUser, newId);
            return newId;
        }
        /// <summary>
        /// Every setting is stored under the section "TimeMomentPositionViewModel", and ReadConfig
        /// reads the same names back. RunStatus is not saved, so it starts each session as false.
        /// </summary>
        private void SaveConfig()
        {
            //保存
            ConfigHelper.Save("TimeMomentPositionViewModel", "IsRun", value: IsRun);
            ConfigHelper.Save("TimeMomentPositionViewModel", "IsUseProfitPct", value: IsUseProfitPct);
            ConfigHelper.Save("TimeMomentPositionViewModel", "IsUseLossPct", value: IsUseLossPct);
            ConfigHelper.Save("TimeMomentPositionViewModel", "IsUseWithPct", value: IsUseWithPct);
            ConfigHelper.Save("TimeMomentPositionViewModel", "MinProfitChangePct", MinProfitChangePct);
            ConfigHelper.Save("TimeMomentPositionViewModel", "MaxProfitChangePct", MaxProfitChangePct);
            ConfigHelper.Save("TimeMomentPositionViewModel", "MinLossChangePct", MinLossChangePct);
            ConfigHelper.Save("TimeMomentPositionViewModel", "MaxLossChangePct", MaxLossChangePct);
            ConfigHelper.Save("TimeMomentPositionViewModel", "MaxWithdrawPct", MaxWithdrawPct);
            ConfigHelper.Save("TimeMomentPositionViewModel", "ProfitSellPct", ProfitSellPct);
            ConfigHelper.Save("TimeMomentPositionViewModel", "LossSellPct", LossSellPct);
            ConfigHelper.Save("TimeMomentPositionViewModel", "WithdrawSellPct", WithdrawSellPct);
            ConfigHelper.Save("TimeMomentPositionViewModel", "StartTime", this.StartTime);
            ConfigHelper.Save("TimeMomentPositionViewModel", "StopTime", this.StopTime);
   
            ConfigHelper.Save("TimeMomentPositionViewModel", "IsUpPriceSell", value: this.IsUpPriceSell);
            ConfigHelper.Save("TimeMomentPositionViewModel", "PriceProp", this.PriceProp);
            ConfigHelper.Save("TimeMomentPositionViewModel", "PriceOffset", this.PriceOffset);
        }


        /// <summary>
        /// Missing entries default to 0, false and FiveShouJiaSellPrice. The two window defaults
        /// come from Convert.ToDateTime.
        /// </summary>
        private void ReadConfig()
        {

            //读取上次运行状态
            IsRun = ConfigHelper.Read<bool>("TimeMomentPositionViewModel", "IsRun", false);

            //读取
            MinProfitChangePct = ConfigHelper.Read("TimeMomentPositionViewModel", "MinProfitChangePct", 0.00d);
            MaxProfitChangePct = ConfigHelper.Read("TimeMomentPositionViewModel", "MaxProfitChangePct", 0.00d);
            MinLossChangePct = ConfigHelper.Read("TimeMomentPositionViewModel", "MinLossChangePct", 0.00d);
            MaxLossChangePct = ConfigHelper.Read("TimeMomentPositionViewModel", "MaxLossChangePct", 0.00d);
            MaxWithdrawPct = ConfigHelper.Read("TimeMomentPositionViewModel", "MaxWithdrawPct", 0.00d);
            ProfitSellPct = ConfigHelper.Read("TimeMomentPositionViewModel", "ProfitSellPct", 0.00d);
            LossSellPct = ConfigHelper.Read("TimeMomentPositionViewModel", "LossSellPct", 0.00d);
            WithdrawSellPct = ConfigHelper.Read("TimeMomentPositionViewModel", "WithdrawSellPct", 0.00d);
            StartTime = ConfigHelper.Read("TimeMomentPositionViewModel", "StartTime",
                Convert.ToDateTime(TypeC.SbCnhjulv1P8NEiptuH(76016)));
            StopTime = ConfigHelper.Read("TimeMomentPositionViewModel", "StopTime",
                Convert.ToDateTime(TypeC.SbCnhjulv1P8NEiptuH(76036)));
            this.IsUpPriceSell = ConfigHelper.Read<bool>("TimeMomentPositionViewModel", "IsUpPriceSell", false);
            this.PriceProp = ConfigHelper.Read("TimeMomentPositionViewModel", "PriceProp", Handicap.FiveShouJiaSellPrice);
            IsUseProfitPct = ConfigHelper.Read<bool>("TimeMomentPositionViewModel", "IsUseProfitPct", false);
            IsUseLossPct = ConfigHelper.Read<bool>("TimeMomentPositionViewModel", "IsUseLossPct", false);
            IsUseWithPct = ConfigHelper.Read<bool>("TimeMomentPositionViewModel", "IsUseWithPct", false);
            PriceOffset = ConfigHelper.Read("TimeMomentPositionViewModel", "PriceOffset", 0);

        }

        /// <summary>
        /// Turning IsRun on starts only the window check. Turning it off stops both timers and
        /// clears RunStatus, though a scan already running still finishes.
        /// </summary>
        private void OnIsRunChanged()
        {
            if (IsRun)
            {
                queryTimer.Start();
                return;
            }

            tradeTimer.Stop();
            queryTimer.Stop();
            RunStatus = false;
        }
    }
}
