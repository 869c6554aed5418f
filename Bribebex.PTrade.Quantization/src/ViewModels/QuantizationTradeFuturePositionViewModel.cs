/*
 * Shows the futures or options positions of a trading account picked elsewhere in the UI. A
 * selection message stores the account id and business type, sets IsFuture and fires a one-shot
 * threading timer at once. The timer callback queries the matching position API for today's date,
 * replaces the bound collection and re-arms itself for 60 seconds. While a query runs, IsIdle is
 * false, and a manual refresh only re-fires the timer. Until OnOpened creates the timer and
 * subscribes, no selection arrives and Refreshtime does nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// NonShared makes MEF build a new instance, with its own timer and account state, for each
    /// import.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QuantizationTradeFuturePositionViewModel", typeof(IPlugin))]
    public class QuantizationTradeFuturePositionViewModel : Plugin
    {
        public QuantizationTradeFuturePositionViewModel()
        {
            QuantizationTradeFuturePositions = new ObservableCollection<QuantizationTradeFuturePositionData>();
            QuantizationTradeOptionPositions = new ObservableCollection<QuantizationTradeOptionPositionData>();
            // Defaults to the futures list before any account is selected.
            IsFuture = true;
        }

        public override void OnOpened()
        {
            //加载定时刷新定时器
            if (timer == null)
            {
                // Due time and period are both Infinite, so the timer stays dormant until
                // Refreshtime arms it, and each arming yields exactly one callback. The null check
                // keeps a repeated OnOpened from creating a second timer.
                timer = new System.Threading.Timer(Timeout, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            }

            //策略订阅跨模块消息的示例
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSelectedMessage>>().Subscribe(GetSelected);
        }


        public ObservableCollection<QuantizationTradeFuturePositionData> QuantizationTradeFuturePositions
        {
            get { return GetValue(() => QuantizationTradeFuturePositions); }
            set { SetValue(() => QuantizationTradeFuturePositions, value); }
        }

        public ObservableCollection<QuantizationTradeOptionPositionData> QuantizationTradeOptionPositions
        {
            get { return GetValue(() => QuantizationTradeOptionPositions); }
            set { SetValue(() => QuantizationTradeOptionPositions, value); }
        }

        /// <summary>
        /// 是否期货
        /// </summary>
        public bool IsFuture
        {
            get { return GetValue(() => IsFuture); }
            set { SetValue(() => IsFuture, value); }
        }


        /// <summary>
        /// 双击一行记录触发的事件
        /// </summary>
        public ICommand DoubleClickCommand
        {
            get { return new DelegateCommand<QuantizationTradeFuturePositionData>(DoubleClick); }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public ICommand RefreshCommand
        {
            get { return new DelegateCommand(Refresh); }
        }

        #region private

        /// <summary>
        /// 双击一行表格记录，触发函数，可根据需求进行内部其他自定义逻辑编写
        /// </summary>
        private void DoubleClick(QuantizationTradeFuturePositionData item)
        {

        }

        /// <summary>
        /// 手工刷新数据逻辑
        /// </summary>
        private void Refresh()
        {
            // A manual refresh is ignored until an account has been selected.
            if (tradeid == null || tradeid == "")
            {
                return;
            }
            // A due time of 0 runs Timeout almost at once on a thread-pool thread instead of
            // waiting for the next 60-second tick.
            Refreshtime(0);
        }

        /// <summary>
        /// 刷新定时器
        /// </summary>
        private void Refreshtime(int dueTime = 60000)
        {
            // The period is Infinite, so this schedules a single callback, and Timeout must re-arm
            // the timer itself. Before OnOpened the timer is null and the call does nothing.
            timer?.Change(dueTime, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// 定时器触发的逻辑
        /// </summary>
        private void Timeout(object state)
        {
            // Any other business type returns without re-arming, which stops the periodic refresh
            // until a matching selection arrives.
            if (tradeid == null || (btype != "QuantizationTradeFuturePosition" && btype != "QuantizationTradeOptionPositionViewModel"))
            {
                return;
            }

            // If a query is still running, this retries in 100 ms instead of running a second
            // query alongside it.
            if (!IsIdle)
            {
                Refreshtime(100);
                return;
            }

            IsIdle = false;
            // The id is captured before querying. If GetSelected switches accounts during the
            // query, queriedId no longer equals tradeid, so the next run is scheduled at 0 ms to
            // load the new account instead of after 60 s.
            var queriedId = tradeid;

            try
            {
                if (btype == "QuantizationTradeFuturePosition")
                {
                    QueryFuturePosition();
                }
                else if (btype == "QuantizationTradeOptionPositionViewModel")
                {
                    QueryOptionPosition();
                }

                Refreshtime(queriedId == tradeid ? 60000 : 0);
                IsIdle = true;
            }
            catch
            {
                // Exceptions are swallowed, but the timer is re-armed the same way and IsIdle is
                // restored. Without this, each later tick would find IsIdle false and keep
                // retrying every 100 ms.
                Refreshtime(queriedId == tradeid ? 60000 : 0);
                IsIdle = true;
            }
        }

        /// <summary>
        /// 查询期货持仓
        /// </summary>
        private void QueryFuturePosition()
        {
            // A fresh collection is filled and then assigned in one property set. A failed query
            // or a null position list therefore assigns an empty collection and clears the futures
            // list.
            var qftlist = new ObservableCollection<QuantizationTradeFuturePositionData>();

            // The date is the local clock formatted as an eight-digit yyyyMMdd string.
            var queryResult =
                QuantizationStatic.GetApi().QueryTradeFuturePosition(tradeid, DateTime.Now.ToString("yyyyMMdd"));
            if (queryResult.ErrorNo == 0 && queryResult.Result.position != null)
            {
                // The fund message is published only on success. The balances are nullable and
                // read with .Value, so a missing balance throws and the exception lands in
                // Timeout's catch.
                IoC.Get<IEventAggregator>()
                    .GetEvent<PubSubEvent<QuantizationTradePositionFundMessage>>()
                    .Publish(new QuantizationTradePositionFundMessage((double)queryResult.Result.enable_balance.Value,
                        (double)queryResult.Result.equity_balance.Value));

                foreach (QuantizationTradeFuturePositionInfo info in queryResult.Result.position)
                {
                    var data = new QuantizationTradeFuturePositionData()
                    {
                        AveragePrice = info.average_price,
                        BeginAmount = info.begin_amount,
                        EnableAmount = info.enable_amount,
                        Exchange = info.exchange,
                        FutuLastPrice = info.futu_last_price,
                        FutureCode = info.future_code,
                        HoldIncome = info.hold_income == null ? 0m : info.hold_income,
                        HoldIncomeFloat = info.hold_income_float == null ? 0m : info.hold_income_float,
                        HoldMargin = info.hold_margin,
                        OldCurrentAmount = info.old_current_amount,
                        PositionDirection = info.position_direction,
                        RealCurrentAmount = info.real_current_amount
                    };

                    qftlist.Add(data);
                }
            }

            QuantizationTradeFuturePositions = qftlist;
        }

        /// <summary>
        /// 查询期权持仓
        /// </summary>
        private void QueryOptionPosition()
        {
            // Same pattern as the futures query, except that no fund message is published.
            var qftlist = new ObservableCollection<QuantizationTradeOptionPositionData>();

            var queryResult =
                QuantizationStatic.GetApi().QueryTradeOptionPosition(tradeid, DateTime.Now.ToString("yyyyMMdd"));
            if (queryResult.ErrorNo == 0 && queryResult.Result.position != null)
            {
                foreach (QuantizationTradeOptionPositionInfo info in queryResult.Result.position)
                {
                    var data = new QuantizationTradeOptionPositionData()
                    {
                        OptionExchange = info.exchange,
                        ExerciseDate = info.exercise_date,
                        ExerciseIncome = info.exercise_income,
                        ExercisePrice = info.exercise_price,
                        IncomeBalance = info.income_balance,
                        OptionAveragePrice = info.average_price,
                        OptionCode = info.option_code,
                        OptionCurrentAmount = info.current_amount,
                        OptionEnableAmount = info.enable_amount,
                        OptionHoldMargin = info.hold_margin,
                        OptionLastPrice = info.last_price,
                        OptionName = info.option_name,
                        OptionType = info.option_type,
                        OptionPositionDirection = info.position_direction,
                        StockCode = info.stock_code
                    };

                    qftlist.Add(data);
                }

            }

            // A failed query or a null position list leaves the options list empty.
            QuantizationTradeOptionPositions = qftlist;
        }

        /// <summary>
        /// 收到界面交互的点击账户的消息
        /// </summary>
        /// <param name="msg"></param>
        private void GetSelected(QuantizationTradeSelectedMessage msg)
        {
            // Reselecting the current account does nothing, even if its business type differs.
            if (msg.TradeId != tradeid)
            {
                tradeid = msg.TradeId;
                btype = msg.BusinessType;
                // Other business types are stored, but no refresh is scheduled, and Timeout
                // ignores them.
                if (btype == "QuantizationTradeFuturePosition" || btype == "QuantizationTradeOptionPositionViewModel")
                {
                    // Picks which of the two position lists applies: true for futures, false for
                    // options.
                    IsFuture = btype == "QuantizationTradeFuturePosition";
                    Refreshtime(0);
                }
            }
        }

        #endregion


        #region 变量

        /// <summary>
        /// Null until the first selection message arrives. Timeout reads it on the timer thread and
        /// GetSelected writes it.
        /// </summary>
        private string tradeid;
        /// <summary>
        /// Compared only against the two literal values that select the futures or options query.
        /// </summary>
        private string btype;                   //界面类型实名枚举
        private System.Threading.Timer timer;      //定时刷新的定时器

        #endregion


    }
}
