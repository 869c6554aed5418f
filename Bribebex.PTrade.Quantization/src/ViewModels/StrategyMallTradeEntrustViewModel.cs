/*
 * Shows a strategy trade account's open entrusts and its cancellation queue, loaded page by page
 * from the quantization API, and lets the user cancel one checked entrust or many. One one-shot
 * Timer drives every load: Refresh(int) arms it, and TaskRefresh runs on the UI thread and fills
 * both collections through RequestData. Only the "StrategyMallTradeEntrust" title re-arms the
 * timer every 60 seconds. The trade id and start date come from QuantizationStatic when the view
 * opens, or from StrategyMallTradeMessage events, and a changed id triggers an immediate reload.
 * IsIdle acts as a shared busy flag, so timer ticks and cancel commands never run their work at
 * the same time.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;

using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.Core;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using System.Threading;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 策略商城模拟委托/实盘委托 view model
    /// </summary>
    [Export("StrategyMallTradeEntrustViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class StrategyMallTradeEntrustViewModel : QueryPlugin
    {
        #region 私有字段
        /// <summary>
        /// Account id passed to every query and cancel call; while it is null or empty, RequestData
        /// clears the lists and returns without querying.
        /// </summary>
        private string TradeId;

        // 定时器
        private Timer mTimer;
        /// <summary>
        /// Start of the query date range, whose end is always today; set to now at construction and
        /// replaced by the Date of each accepted message.
        /// </summary>
        private DateTime mDateTime;
        #endregion

        #region 构造函数
        public StrategyMallTradeEntrustViewModel()
        {
            this.mDateTime = DateTime.Now;
            this.QuantizationTradeEntrusts = new ObservableCollection<QuantizationTradeEntrustData>();
            this.CYQuantizationTradeEntrusts = new ObservableCollection<QuantizationTradeEntrustData>();
        }
        
        public override void OnOpened()
        {
            // The null check keeps a reopened view from creating a second timer.
            if(this.mTimer == null)
            {
                // The timer is created stopped (both due time and period infinite), so it starts
                // only when Refresh(int) arms it. Each tick runs once, on the UI thread, and then
                // decides whether to re-arm.
                this.mTimer = new Timer(o => Execute.OnUIThread(() => TaskRefresh(o)),null,Timeout.Infinite, Timeout.Infinite);
            }
            // The title picks the mode: simulated trading with cancel buttons and a periodic
            // refresh, or live trading loaded only when an id arrives.
            if(this.Title == "StrategyMallTradeEntrust")
            {
                this.IsShowWithDraw = true;
                this.TradeId = QuantizationStatic.StrategyMallTradeId;
                // Loads at once only if an id is already known; otherwise the first load waits for
                // a message.
                if(!string.IsNullOrEmpty(this.TradeId))
                {
                    this.Refresh(0);
                }
                //绑定模拟交易id消息
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<StrategyMallTradeMessage>>().Subscribe(Event_StrategyMallTradeId);
            }
            else
            {
                // In this mode TaskRefresh never re-arms the timer, so data reloads only on an id
                // change or an explicit Refresh().
                this.IsShowWithDraw = false;
                //绑定实盘交易id消息
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<StrategyMallTradeMessage>>().Subscribe(Event_HistoryTradeMatchId);
            }
        }

        /// <summary>
        /// 数据刷新
        /// </summary>
        protected override async Task Refresh()
        {
            // Arms the timer with a 100 ms delay rather than loading directly, so the load goes
            // through TaskRefresh and its IsIdle check; the delay only gives the method something
            // to await.
            this.Refresh(100);
            await Task.Delay(1);
        }

        #endregion

        #region 公开属性
        /// <summary>
        /// 委托列表
        /// </summary>
        public ObservableCollection<QuantizationTradeEntrustData> QuantizationTradeEntrusts
        {
            get { return GetValue(() => QuantizationTradeEntrusts); }
            set { SetValue(() => QuantizationTradeEntrusts, value); }
        }
        /// <summary>
        /// 撤单委托列表
        /// </summary>
        public ObservableCollection<QuantizationTradeEntrustData> CYQuantizationTradeEntrusts
        {
            get { return GetValue(() => CYQuantizationTradeEntrusts); }
            set { SetValue(() => CYQuantizationTradeEntrusts, value); }
        }
        /// <summary>
        /// 全选
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value); }
        }
        /// <summary>
        /// 选中当前标记位置
        /// </summary>
        public int SelectedIndex
        {
            get { return GetValue(() => SelectedIndex); }
            set { SetValue(() => SelectedIndex, value); }
        }
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsShowWithDraw
        {
            get { return GetValue(() => IsShowWithDraw); }
            set { SetValue(() => IsShowWithDraw, value); }
        }
        /// <summary>
        /// 单个撤单
        /// </summary>
        public ICommand SingleWithDrawCommand
        {
            get
            {
                // Each read of a command property builds a new DelegateCommand instance.
                return new DelegateCommand<QuantizationTradeEntrustData>(SingleWithDraw);
            }
        }

        /// <summary>
        /// 批量撤单
        /// </summary>
        public ICommand WithDrawCommand
        {
            get
            {
                return new DelegateCommand(WithDraw);
            }
        }

        /// <summary>
        /// 单个勾选
        /// </summary>
        public ICommand IsCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>(IsChecked);
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public ICommand IsAllCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>(IsAllChecked);
            }
        }
        #endregion

        #region 命令方法
        /// <summary>
        /// 单个撤单
        /// </summary>
        private void SingleWithDraw(QuantizationTradeEntrustData Param)
        {
            // Ignores rows that cannot be cancelled, calls made while busy, and the live-trading
            // mode.
            if (Param == null || !Param.IsCanWithDraw || !this.IsIdle || !this.IsShowWithDraw)
            {
                return;
            }
            // SelectedIndex 1 is the cancellation-queue list, whose rows are not cancelled from
            // here.
            if (this.SelectedIndex == 1)
            {
                return; //撤单队列不显示按钮
            }
            // Marks the view busy during the confirmation and the API call, so a timer tick
            // re-arms itself for 100 ms instead of clearing the lists underneath.
            this.IsIdle = false;
            if (MessageBoxResult.Yes == MessageBox.Confirm("确定要撤销委托单号为:" + base.GetEntrustNoView(Param.EntrustNo), "确认"))
            {
                string stockType = null;
                // The market is picked by substring: "600000" contains "000" and gives "sh",
                // "300750" gives "sz", and a code with neither passes null. Because "000" is
                // tested first, "300000" gives "sh".
                if (Param.Stock.Contains("000"))
                {
                    stockType = "sh";
                }
                else if (Param.Stock.Contains("300"))
                {
                    stockType = "sz";
                }
                var Result = QuantizationStatic.GetApi().CancelTradeEntrust(this.TradeId, Param.EntrustNo.ToString(), "stock", stockType);
                // A null result shows no message and skips the reload.
                if (Result != null)
                {
                    if (Result.ErrorNo == 0)
                    {
                        MessageBox.Success(Result.ErrorInfo, "操作成功");
                    }
                    else
                    {
                        MessageBox.Error(Result.ErrorInfo, "操作失败"); 
                    }
                    // Fires the timer at once; if the tick arrives while IsIdle is still false,
                    // TaskRefresh re-arms for 100 ms, so the reload still happens.
                    this.Refresh(0);
                }
            }
            this.IsIdle = true;
        }

        /// <summary>
        /// 批量撤单
        /// </summary>
        private void WithDraw()
        {
            // Bulk cancel is refused on the cancellation-queue list, with a warning.
            if (this.SelectedIndex == 1)
            {
                MessageBox.Warn("撤单队列中的撤单不能撤单", "警告");
                return; //撤单队列不显示按钮
            }
            if (!this.IsIdle)
            {
                return;
            }
            this.IsIdle = false;
            bool result = false;
            // The first pass only checks that at least one checked row is cancellable, then asks
            // for a single confirmation; declining restores IsIdle and cancels nothing.
            foreach (var item in this.QuantizationTradeEntrusts)
            {
                if(item.IsChecked)
                {
                    if(item.IsCanWithDraw)
                    {
                        //询问弹窗
                        if (MessageBoxResult.Yes != MessageBox.Confirm("确定要撤销选中的委托单吗?", "确认"))
                        {
                            this.IsIdle = true;
                            return;
                        }
                        result = true;
                        break;
                    }
                }
            }

            if(result)
            {
                // count_all counts attempts and count_suc counts those with ErrorNo 0; a null
                // result counts as a failure. For example, three attempts with one failure report
                // 3 and 2.
                int count_all = 0;
                int count_suc = 0;
                //循环批量撤单
                foreach (var item in this.QuantizationTradeEntrusts)
                {
                    if (item.IsChecked)
                    {
                        if (item.IsCanWithDraw)
                        {
                            //撤单
                            count_all++;

                            string stockType = null;
                            if (item.Stock.Contains("000"))
                            {
                                stockType = "sh";
                            }
                            else if (item.Stock.Contains("300"))
                            {
                                stockType = "sz";
                            }
                            var tmp = QuantizationStatic.GetApi().CancelTradeEntrust(this.TradeId, item.EntrustNo.ToString(), "stock", stockType);
                            if (tmp?.ErrorNo == 0)
                            {
                                count_suc++;
                            }
                        }
                    }
                }
                MessageBox.Info("共操作" + count_all+ "条数据，成功" + count_suc, "提示");
                //数据刷新
                this.Refresh(0);
            }
            else
            {
                // Reached when nothing is checked or no checked row is cancellable.
                MessageBox.Info("未选中可撤委托", "提示");
            }
            this.IsIdle = true;
        }

        /// <summary>
        /// 单个勾选
        /// </summary>
        private void IsChecked(bool Param)
        {
            // Checkbox handling applies only to the open-entrusts list.
            if (this.SelectedIndex == 0)
            {
                // Unchecking any row clears select-all; checking a row never sets it, even when
                // all rows end up checked.
                if (Param == false && this.IsSelectedAll != Param)
                {
                    this.IsSelectedAll = Param;
                }
            }
        }
        /// <summary>
        /// 全选
        /// </summary>
        private void IsAllChecked(bool Param)
        {
            // Pushes the select-all state onto every row of the open list.
            if (this.SelectedIndex == 0)
            {
                foreach (var item in this.QuantizationTradeEntrusts)
                {
                    item.IsChecked = Param;
                }
            }
        }

        #endregion

        #region 私有方法
        /// <summary>
        /// 定时刷新
        /// </summary>
        private void Refresh(int Params = 60000)
        {
            // A due time with an infinite period makes each tick one-shot. A new call replaces any
            // pending due time, so several calls collapse into one tick. Before OnOpened there is
            // no timer and the call does nothing.
            this.mTimer?.Change(Params, Timeout.Infinite);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        private void RequestData(string type)
        {
            // Any exception ends the load silently, and the list keeps whatever rows were added
            // before it.
            try
            {
                //当前页
                int PageNow = 1;
                
                // "stock" loads the open list and resets select-all; "repeal" loads the
                // cancellation queue.
                if (type == "stock")//可撤委托
                {
                    this.IsSelectedAll = false;
                    this.QuantizationTradeEntrusts.Clear();
                }
                else if (type == "repeal")//撤单队列
                {
                    this.CYQuantizationTradeEntrusts.Clear();
                }
                // The list is cleared before the id check, so switching to an empty id empties the
                // view.
                if (TradeId == null || TradeId == "")
                {
                    return;
                }
                while (true)
                {
                    // Queries one page for the range from mDateTime to today, both formatted
                    // yyyy-MM-dd.
                    QuantizationApiResult<HttpRequest.QuantizationTradeEntrustInfos> ApiResult = QuantizationStatic.GetApi().QueryTradeEntrust(this.TradeId, type, PageNow, mDateTime.ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd"));
                    if (ApiResult.ErrorNo == 0)
                    {
                        // An empty page ends the load. A null transaction list reaches the foreach
                        // and throws, and the catch below absorbs it.
                        if(ApiResult.Result.transaction != null && ApiResult.Result.transaction.Count == 0)
                        {
                            return;
                        }
                        else
                        {
                            foreach (var item in ApiResult.Result.transaction)
                            {
                                var SingleTradeEntrust = new QuantizationTradeEntrustData();
                                SingleTradeEntrust.IsChecked = false;
                                // Rows are cancellable unless their status is one of those
                                // EntrustStatus rejects.
                                SingleTradeEntrust.IsCanWithDraw = EntrustStatus(item.status);
                                SingleTradeEntrust.BusinessAmount = item.business_amount;
                                SingleTradeEntrust.BusinessPrice = item.business_price;
                                SingleTradeEntrust.EntrustBS = item.type;
                                // The share count is parsed out of the share text, not taken as a
                                // number.
                                SingleTradeEntrust.EntrustAmount = EntrustTimes(item.share);
                                SingleTradeEntrust.EntrustTime = item.date;
                                SingleTradeEntrust.EntrustNo = item.id;
                                SingleTradeEntrust.EntrustPrice = item.entrust_price;
                                SingleTradeEntrust.StockPrice = item.price;
                                SingleTradeEntrust.Status = item.status;
                                SingleTradeEntrust.Stock = item.stock;
                                if (type == "stock")
                                {
                                    this.QuantizationTradeEntrusts.Add(SingleTradeEntrust);
                                }
                                else if (type == "repeal")
                                {
                                    this.CYQuantizationTradeEntrusts.Add(SingleTradeEntrust);
                                }
                            }
                            // Pages run from 1 up to totalpage: with totalpage 3, pages 1, 2 and 3
                            // are requested, then the loop breaks.
                            if (ApiResult.Result.transaction.Count > 0)
                            {
                                if (PageNow < ApiResult.Result.totalpage)
                                {
                                    PageNow = PageNow + 1;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A non-zero ErrorNo stops paging; rows from earlier pages stay in the
                        // list.
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 定时器
        /// </summary>
        /// <param name="obj"></param>
        private void TaskRefresh(object obj)
        {
            // While a command or another load holds the view busy, this tick retries after 100 ms.
            if (!this.IsIdle)
            {
                this.Refresh(100);
                return;
            }
            // Both lists load one after the other on the UI thread while the view is marked busy.
            this.IsIdle = false;
            //数据加载
            this.RequestData("stock");
            this.RequestData("repeal");
            // Only the simulated mode schedules the next tick, 60 seconds later.
            if (this.Title == "StrategyMallTradeEntrust")
            {
                this.Refresh(60000);
            }
            this.IsIdle = true;
        }

        /// <summary>
        /// 判断委托状态是否可撤单
        /// </summary>
        /// <returns></returns>
        private bool EntrustStatus(string status)
        {
            // Starts from true, so any status not listed below, including null or an unknown text,
            // counts as cancellable.
            bool result = true;
            switch (status)
            {
                case ("已撤单"):
                    result = false;
                    break;
                case ("全部成交"):
                    result = false;
                    break;
                case ("部分成交"):
                    result = false;
                    break;
                case ("废单"):
                    result = false;
                    break;
                case ("审批未申报"):
                    result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// 从一张xx已委托\xx未成交类型的表格中获取委托股数
        /// </summary>
        /// <returns></returns>
        private decimal? EntrustTimes(string originStr)
        {
            try
            {
                // Takes the text between the share marker and the price marker. For
                // "买入股数-200价格10.5", start is 2 and end is 8, so Substring(4, 4) gives "-200", and
                // Abs turns it into 200.
                int start = originStr.IndexOf("股数");
                int end = originStr.IndexOf("价格");
                return Math.Abs(decimal.Parse(originStr.Substring(start + 2, end - start - 2)));
            }
            catch
            {
                // A missing marker, a null input or unparsable text yields 0, not null.
                return default(decimal);
            }
        }

        /// <summary>
        /// 消息--模拟交易id刷新
        /// </summary>
        /// <returns></returns>
        private void Event_StrategyMallTradeId(StrategyMallTradeMessage message)
        {
            //系统添加模拟资金账户并登录消息
            if (message.IsHistory == true)
            {
                // The simulated view ignores history messages.
                return;
            }
            // A message repeating the current id is ignored, even if its date differs.
            if (message.TradeId != this.TradeId)
            {
                this.TradeId = message.TradeId;
                this.mDateTime = message.Date;
                this.Refresh(0);
            }
        }

        /// <summary>
        /// 消息--实盘交易id刷新
        /// </summary>
        /// <returns></returns>
        private void Event_HistoryTradeMatchId(StrategyMallTradeMessage message)
        {
            //消息--实盘交易id刷新
            if (message.IsHistory == false)
            {
                // The live view accepts only history messages.
                return;
            }
            if (message.TradeId != this.TradeId)
            {
                this.TradeId = message.TradeId;
                this.mDateTime = message.Date;
                // Adopts the new id and start date, then reloads at once through the timer.
                this.Refresh(0);
            }
        }
        #endregion
    }
}
