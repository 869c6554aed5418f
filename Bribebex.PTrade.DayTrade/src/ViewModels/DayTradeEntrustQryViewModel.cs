/*
 * Backs the intraday order query view. It lists the orders held by DayTradeService, optionally
 * only the cancellable ones, and offers commands that cancel a single row, the first cancellable
 * row, all rows with the same code, one side, or everything. Opening the view turns the
 * cancellable-only filter on and subscribes EntrustInfosRefresh to DayTradeHelper's refresh event;
 * closing the view unsubscribes it. Refresh only asks the service to run a query, and
 * EntrustInfosRefresh rebuilds the shown collection from DayTradeService.EntrustInfos. Every
 * cancel command goes through ConfirmWithdraw, gathers its orders under the sync lock, and passes
 * them to HandleWithdraw as one batch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.DayTrade.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.DayTrade.ViewModels
{
    /// <summary>
    /// 当日委托查询
    /// </summary>
    [Export("DayTradeEntrustQryViewModel", typeof(IPlugin))]
    [Export("DayTradeEntrustQueryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DayTradeEntrustQryViewModel : DayTradeQueryPlugin
    {
        /// <summary>
        /// Guards reading and replacing the EntrustInfos reference, so a command that filters the
        /// list always sees one whole collection while EntrustInfosRefresh swaps in a new one.
        /// </summary>
        private readonly object sync = new object();

        /// <summary>
        /// 是否需要二次确认撤单
        /// </summary>
        protected virtual bool NeedConfirmWithdraw { get { return SettingService.Read<Boolean>("NeedConfirmWithdraw"); } }

        /// <summary>
        /// 是否需要成功通知
        /// </summary>
        protected virtual bool NeedNotifyWithdrawSuccess { get { return SettingService.Read<Boolean>("NeedNotifyWithdrawSuccess"); } }
       
        /// <summary>
        /// 当日委托数据
        /// </summary>
        public ObservableCollection<IEntrustQryResponse> EntrustInfos
        {
            get { return GetValue(() => this.EntrustInfos); }
            set { SetValue(() => this.EntrustInfos, value); }
        }

        /// <summary>
        /// 仅显示可撤
        /// </summary>
        public bool OnlyShowCanCancel
        {
            get { return GetValue(() => this.OnlyShowCanCancel); }
            // SetValue is given EntrustInfosRefresh, so changing this flag is tied to rebuilding
            // EntrustInfos with or without the non-cancellable orders.
            set { SetValue(() => OnlyShowCanCancel,value,EntrustInfosRefresh); }
        }

        public DayTradeEntrustQryViewModel()
            : base()
        {
            this.Title = "当日委托";
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // The view opens showing only cancellable orders.
            OnlyShowCanCancel = true;
            DayTradeHelper.EntrustInfosRefresh += EntrustInfosRefresh;
        }

        public override void OnClosed()
        {
            // Unsubscribing before the base close stops the closed view from rebuilding its list
            // on later refresh events, and the event no longer holds a reference to this instance.
            DayTradeHelper.EntrustInfosRefresh -= EntrustInfosRefresh;
            base.OnClosed();
        }

        protected override async Task Refresh()
        {
            // This only starts the service query and assigns nothing here; the displayed rows come
            // from EntrustInfosRefresh reading DayTradeService.EntrustInfos.
            var reply = await DayTradeService.QueryEntrustInfos();

            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "错误");
            }
        }

        /// <summary>
        /// 委托撤单
        /// </summary>
        public DelegateCommand<IEntrustQryResponse> WithdrawSelectedCommand
        {
            get
            {
                // Each read of the property builds a new command object.
                return new DelegateCommand<IEntrustQryResponse>(d =>
                {
                    if (d == null) { return; }
                    var message = string.Format("确定要撤销{0}吗?", GetEntrustNoView(d.EntrustNo));
                    if (ConfirmWithdraw(message))
                    {
                        // CanCancel is checked only after confirmation, so a non-cancellable row
                        // shows the confirmation prompt first and then the not-cancellable notice.
                        if (!d.CanCancel)
                        {
                            Bribebex.WPF.Core.MessageBox.Info("该合约不可撤！", "提示");
                            return;
                        }

                        var list = new List<IEntrustQryResponse>();
                        list.Add(d);

                        HandleWithdraw(list);
                    }
                });
            }
        }

        /// <summary>
        /// 末笔委托单撤单命令
        /// </summary>
        public ICommand WithdrawLastCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    var msg = "确定要【撤销末笔】吗？";
                    if (ConfirmWithdraw(msg))
                    {
                        var lastEntrust = default(IEntrustQryResponse);
                        lock (sync)
                        {
                            // Takes the first cancellable order in the collection's current order.
                            // If there is none, the user is told and no service call is made.
                            lastEntrust = EntrustInfos.FirstOrDefault(d => d.CanCancel);
                        }

                        if (lastEntrust == null)
                        {
                            MessageBox.Info("该合约已没有可撤单合约", "提示");
                            return;
                        }
                        var list = new List<IEntrustQryResponse>();
                        list.Add(lastEntrust);
                        HandleWithdraw(list);
                    }
                });
            }
        }

        /// <summary>
        /// 同代码委托撤单
        /// </summary>
        public DelegateCommand<IEntrustQryResponse> WithdrawCodeCommand
        {
            get
            {
                return new DelegateCommand<IEntrustQryResponse>(d =>
                {
                    if (d == null) { return; }
                    // The clicked row's code is copied out and drives the filter below. For
                    // example, clicking a row for code X cancels every cancellable row with
                    // StockCode X, including the clicked row if it is cancellable.
                    var stockCode = d.StockCode;
                    var message = string.Format("确定要撤销【{0}】吗？", stockCode);
                    if (ConfirmWithdraw(message))
                    {
                        var list = new List<IEntrustQryResponse>();
                        lock (sync)
                        {
                            list = EntrustInfos.Where(e => e.CanCancel && e.StockCode == stockCode).ToList();
                        }

                        if (list.Count <= 0)
                        {
                            MessageBox.Info("该合约已没有可撤单合约", "提示");
                            return;
                        }

                        HandleWithdraw(list);
                    }
                });
            }
        }

        /// <summary>
        /// 撤销全买命令
        /// </summary>
        public ICommand WithdrawBuyCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    var msg = "确定要【撤销全买】吗？";
                    if (ConfirmWithdraw(msg))
                    {
                        var list = new List<IEntrustQryResponse>();
                        lock (sync)
                        {
                            // The buy-side cancel keeps rows whose EntrustBS is '1';
                            // WithdrawSellCommand filters on '2' in the same way.
                            list = EntrustInfos.Where(e => e.CanCancel && e.EntrustBS == '1').ToList();
                        }

                        if (list.Count <= 0)
                        {
                            MessageBox.Info("该合约已没有可撤单合约", "提示");
                            return;
                        }
                        HandleWithdraw(list);
                    }
                });
            }
        }

        /// <summary>
        /// 撤销全卖
        /// </summary>
        public ICommand WithdrawSellCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    var msg = "确定要【撤销全卖】吗？";
                    if (ConfirmWithdraw(msg))
                    {
                        var list = new List<IEntrustQryResponse>();
                        lock (sync)
                        {
                            list = EntrustInfos.Where(e => e.CanCancel && e.EntrustBS == '2').ToList();
                        }

                        if (list.Count <= 0)
                        {
                            MessageBox.Info("该合约已没有可撤单合约", "提示");
                            return;
                        }
                        HandleWithdraw(list);
                    }
                });
            }
        }

        /// <summary>
        /// 撤销全部
        /// </summary>
        public ICommand WithdrawAllCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    var msg = "确定要【撤销所有委托单】吗？";
                    if (ConfirmWithdraw(msg))
                    {
                        var list = new List<IEntrustQryResponse>();
                        lock (sync)
                        {
                            // There is no side or code filter here: every cancellable row in the
                            // current, possibly filtered, collection goes into one batch.
                            list = EntrustInfos.Where(e => e.CanCancel).ToList();
                        }

                        if (list.Count <= 0)
                        {
                            MessageBox.Info("该合约已没有可撤单合约", "提示");
                            return;
                        }
                        HandleWithdraw(list);
                    }
                });
            }
        }
        
        /// <summary>
        /// Opens a separate delay-withdraw window for one order. It copies the order's identifying
        /// fields, joins this view's group through UpdateGroup, and then shows the window.
        /// </summary>
        private void ShowDelayWithdraw(IEntrustQryResponse d)
        {
            var delayView = new DayTradeDelayWithdrawViewModel()
            {
                Source = this,
                StockCode = d.StockCode,
                StockName = d.StockName,
                EntrustBS = d.EntrustBS,
                EntrustNo = d.EntrustNo,
                EntrustProp = d.EntrustProp,
                EntrustType = d.EntrustType
            };

            delayView.UpdateGroup(this.GroupId);
            WindowManager.ShowWindow(delayView, null, true, true);
        }

        /// <summary>
        /// 确认撤单操作
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        protected bool ConfirmWithdraw(string message)
        {
            // The setting is read on every call, so turning it off takes effect at once and every
            // command then proceeds without a dialog.
            if (NeedConfirmWithdraw)
            {
                return MessageBoxResult.Yes == MessageBox.Confirm(message, "提示");
            }

            return true;
        }

        /// <summary>
        /// 委托撤单处理
        /// </summary>
        protected async void HandleWithdraw(List<IEntrustQryResponse> batchEntrustInfos)
        {
            // All given orders go to the service in one BatchWithdraw call. An error reply shows
            // ErrorInfo and skips any success notice.
            var reply = await DayTradeService.BatchWithdraw(batchEntrustInfos);
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "错误");
            }
            else
            {
                if (NeedNotifyWithdrawSuccess)
                {
                    // Exactly one success gets the short message. Any other count gets the batch
                    // message with that number; for example, SuccessNum 3 reads 【3】 and notes that
                    // fills are not yet confirmed.
                    if (reply.Response.SuccessNum == 1)
                    {
                        MessageBox.Success(string.Format("撤单成功", new object[0]), "提示");
                    }
                    else
                    {
                        MessageBox.Success(string.Format("批量撤单成功，成功【{0}】笔批量撤单委托（未确认成交情况）", reply.Response.SuccessNum), "提示");
                    }
                }
            }
        }

        private void EntrustInfosRefresh()
        {
            // ToList takes a copy of the service collection, so the filtering works on that copy.
            // For example, 10 orders with 4 cancellable give 4 rows when OnlyShowCanCancel is true
            // and 10 rows otherwise.
            var result = DayTradeService.EntrustInfos.ToList();
            if (this.OnlyShowCanCancel)
            {
                result = result.FindAll(e => e.CanCancel);
            }
            lock (sync)
            {
                // A fresh collection is assigned instead of editing the old one in place. Only
                // this swap is locked, which matches the locked reads in the cancel commands.
                EntrustInfos = new ObservableCollection<IEntrustQryResponse>(result);
            }
        }
    }
}
