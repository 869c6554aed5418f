/*
 * Backs a query panel of stock orders (entrusts) and lets the user cancel one row, the newest
 * order, all cancelable orders or the ticked ones. Each cancel path builds a list from
 * EntrustInfos, clears IsChecked on the picked orders and passes the list to BatchWithdraw.
 * BatchWithdraw sends one batch request through SecuUser, plays a sound, shows the result and
 * publishes a WithdrawSuccessMessage. The newest, all and ticked paths read the list under
 * entrustLocker, which derived classes share through Subscribe and FilterEntrustInfos. Selecting
 * an order runs DrawLine, which may publish an EntrustQueueMessage built from the current quote
 * snapshot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    #region 所有   委托 字段 列表x

    public class QueryStockEntrustBaseViewModel : QueryPlugin, IQueryEntrustPlugin
    {
        /// <summary>
        /// Protected so subclasses can take the same lock. The withdraw paths hold it only while
        /// they pick orders, never across the awaited request.
        /// </summary>
        protected readonly object entrustLocker;//列表锁

        #region 邦定属性
        public bool OnlyShowCanCancel
        {
            get { return GetValue(() => OnlyShowCanCancel); }
            // The setter passes the new value to FilterEntrustInfos, which does nothing here
            // unless a subclass overrides it.
            set { SetValue(() => OnlyShowCanCancel, value, () => this.FilterEntrustInfos(value)); }
        }

        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            // Only orders whose CanCancel is true are ticked or unticked, so orders that cannot be
            // cancelled keep their IsChecked state. This loop does not take entrustLocker.
            set { SetValue(() => IsSelectedAll, value, () => { foreach (var e in EntrustInfos) { if (e.CanCancel) e.IsChecked = value; } }); }
        }

        public ObservableCollection<EntrustQryResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        public EntrustQryResponse EntrustInfo
        {
            get { return GetValue(() => EntrustInfo); }
            // Every change of selection calls DrawLine, including a change to null, which DrawLine
            // ignores.
            set { SetValue(() => EntrustInfo, value, () => DrawLine()); }
        }
        #endregion

        #region 命令
        /// <summary>
        /// Each read of a command property builds a fresh AsyncCommand bound to its handler.
        /// </summary>
        public AsyncCommand WithdrawLastCommand { get { return new AsyncCommand(OnWithdrawLast); } }
        public AsyncCommand WithdrawAllCommand { get { return new AsyncCommand(OnWithdrawAll); }
        }
        public AsyncCommand WithdrawCheckedCommand { get { return new AsyncCommand(OnWithdrawChecked); } }
        public AsyncCommand<EntrustQryResponse> WithdrawEntrustCommand
        {
            // Per-row command: the row's order is handed to OnWithdrawEntrust.
            get { return new AsyncCommand<EntrustQryResponse>(async entrustInfo => await OnWithdrawEntrust(entrustInfo)); }
        }
        #endregion
        #region 构造函数
        public QueryStockEntrustBaseViewModel()
        {
            entrustLocker = new object();
        }
        #endregion
        #region 事件函数
        public override void OnOpened()
        {
            // Initialize runs before Subscribe, so the select-all and filter flags are reset
            // before the subclass hook runs.
            this.Initialize();
            this.Subscribe();
        }
        #endregion
        #region 一般函数
        public virtual void Initialize()
        {
            this.IsSelectedAll = false;
            this.OnlyShowCanCancel = false;
        }
        protected virtual void Subscribe() { }
        protected virtual void FilterEntrustInfos(bool flag) { }
        private async Task OnWithdrawEntrust(EntrustQryResponse entrustInfo)
        {
            // Null or non-cancelable rows are dropped silently, whereas OnWithdrawLast shows a
            // message in that case.
            if (entrustInfo == null || !entrustInfo.CanCancel) return;
            // The dialog appears only when the IS_CANCEL_ORDER_CONFIRM setting is true. Any answer
            // other than Yes returns before the tick is cleared.
            if (SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_CONFIRM) && MessageBox.Confirm(string.Format("确定撤销委托 {0} ?", this.GetEntrustNoView(entrustInfo.EntrustNo)), "撤单提示") != MessageBoxResult.Yes) return;
            entrustInfo.IsChecked = false;
            List<EntrustQryResponse> filteredEntrustInfos = new List<EntrustQryResponse>();
            filteredEntrustInfos.Add(entrustInfo);
            await this.BatchWithdraw(filteredEntrustInfos);
        }
        protected async Task OnWithdrawLast()
        {
            EntrustQryResponse entrustInfo;
            lock (entrustLocker)
            {
                // The newest order is the one with the largest EntrustTime, whether or not it can
                // be cancelled. Because OrderByDescending is stable, ties keep the first one in
                // list order.
                entrustInfo = EntrustInfos.OrderByDescending(e => e.EntrustTime).FirstOrDefault();
                // This clears the tick on the newest order picked above.
                if (entrustInfo != null) {  entrustInfo.IsChecked = false; }
            }
            if (entrustInfo == null) { MessageBox.Info("没有委托数据", "提示"); return; }
            // A non-cancelable newest order is reported; the code does not fall back to an older
            // order that could be cancelled.
            if (!entrustInfo.CanCancel) { MessageBox.Info(string.Format("委托 {0} 不可撤", this.GetEntrustNoView(entrustInfo.EntrustNo)), "提示"); return; }

            if (SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_CONFIRM) && MessageBox.Confirm(string.Format("确定撤销委托 {0}:{1} ?", this.GetEntrustNoView(entrustInfo.EntrustNo), entrustInfo.StockCode), "撤单提示") != MessageBoxResult.Yes) return;
            List<EntrustQryResponse> filteredEntrustInfos = new List<EntrustQryResponse>();
            filteredEntrustInfos.Add(entrustInfo);
            await this.BatchWithdraw(filteredEntrustInfos);
        }
        protected async Task OnWithdrawAll()
        {
            // Here confirmation comes before the selection, the reverse of OnWithdrawLast.
            if (SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_CONFIRM) && MessageBox.Confirm("确定撤销全部委托？", "撤单提示") != MessageBoxResult.Yes) return;
            List<EntrustQryResponse> toWithdraw;
            lock (entrustLocker)
            {
                // ToList takes a copy under the lock, so the awaited batch works on a fixed list
                // even if EntrustInfos changes afterwards.
                toWithdraw = EntrustInfos.Where(e => e.CanCancel).ToList();
                toWithdraw.ForEach(x => x.IsChecked = false);
            }
            await this.BatchWithdraw(toWithdraw);
        }
        protected async Task OnWithdrawChecked()
        {
            if (SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_CONFIRM) && MessageBox.Confirm("确定撤销选中委托？", "撤单提示") != MessageBoxResult.Yes) return;
            List<EntrustQryResponse> toWithdraw;
            lock (entrustLocker)
            {
                // An order needs both CanCancel and IsChecked. If nothing matches, the empty list
                // reaches BatchWithdraw, which shows "no data".
                toWithdraw = EntrustInfos.Where(e => e.CanCancel && e.IsChecked).ToList();
                toWithdraw.ForEach(x => x.IsChecked = false);
            }
            await this.BatchWithdraw(toWithdraw);
        }
        protected async Task BatchWithdraw(List<EntrustQryResponse> filteredEntrustInfos)
        {
            // An empty list shows a message and sends nothing, for example OnWithdrawChecked with
            // no orders ticked.
            if (filteredEntrustInfos.Count <= 0) { MessageBox.Info("没有委托数据", "提示"); return; }
            // GetWithdrawRequest turns each order into exactly one request, so the requests keep
            // the order of the list.
            List<WithdrawRequest> withdrawRequests = filteredEntrustInfos.Select(this.GetWithdrawRequest).ToList();
            var reply = await SecuUser.BatchWithdraw(withdrawRequests);
            // On error the fail sound plays and the error text is shown, and nothing is published.
            // Ticks already cleared by the caller stay cleared.
            if (reply.HasError)
            {
                SettingService.LoadEntrustFailSound(true);
                MessageBox.Error(reply.ErrorInfo, "提交失败");
                return;
            }
            SettingService.LoadEntrustSuccessSound(true);
            if (SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_SUCCESS))
            {
                // A SuccessNum of exactly 1 shows the entrust number from the first response. Any
                // other value, 0 included, shows the count, e.g. 3 gives "委托 3 笔…".
                if (reply.Response.SuccessNum == 1) MessageBox.Success(string.Format("委托 {0} 已经成功撤单。", this.GetEntrustNoView(reply.Response.Responses[0].EntrustNo)), "操作成功");
                else MessageBox.Success(string.Format("委托 {0} 笔已经成功撤单。", reply.Response.SuccessNum), "操作成功");
            }
            // The message carries the whole submitted list, not only the orders the reply counts
            // as successful, tagged with this panel's GroupId.
            var args = new WithdrawSuccessMessage()
            {
                SecuWithdrawInfos = filteredEntrustInfos,
                GroupId = this.GroupId
            };
            this.EventAggregator.GetEvent<PubSubEvent<WithdrawSuccessMessage>>().Publish(args);
        }
        #endregion

        #region 内部方法
        private void DrawLine()
        {
            // The checks run in order: query mode, quote level not 2, no selected order, then a
            // status character not found in the status string. Any of them ends the method with
            // nothing drawn.
            if (this.Global.IsQryMode) return;
            if (QuoteHelper.GetQuoteLevel("<quote-level-market>") != 2) return;
            if (EntrustInfo == null) return;
            if (!"<queued-entrust-status>".Contains(EntrustInfo.EntrustStatus)) return;
            // Only the first market code mapped from the exchange type is used; FirstOrDefault
            // yields null when there is none.
            string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(EntrustInfo.ExchangeType).FirstOrDefault();
            var snapshot = QuoteHelper.GetSnapshot(EntrustInfo.StockCode, marketCode, null);
            if (snapshot == null)
            {
                MessageBox.Error("获取 " + EntrustInfo.StockCode + " 行情失败", "提交失败");
                return;
            }
            double bidPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice1);
            double offerPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice1);
            List<uint> bidItems = new List<uint>();
            List<uint> offerItems = new List<uint>();
            // An EntrustBS of '1' is compared with bid price 1 and goes to the bid items; any
            // other value is compared with offer price 1. The line is drawn only when the order
            // price equals that best price exactly, as a double comparison.
            if (EntrustInfo.EntrustBS == '1')
            {
                if (EntrustInfo.EntrustPrice != bidPrice) return;
                // The unfilled amount uses integer division by 100: an EntrustAmount of 1500 and a
                // BusinessAmount of 350 give 1150 / 100 = 11.
                bidItems.Add((uint)(EntrustInfo.EntrustAmount - EntrustInfo.BusinessAmount) / 100u);
            }
            else
            {
                if (EntrustInfo.EntrustPrice != offerPrice) return;
                offerItems.Add((uint)(EntrustInfo.EntrustAmount - EntrustInfo.BusinessAmount) / 100u);
            }
            // Both best prices are sent, but only one side holds an item; the other list stays
            // empty.
            var message = new EntrustQueueMessage()
            {
                BidPrice1 = (decimal)bidPrice,
                BidItems = bidItems,
                OfferPrice1 = (decimal)offerPrice,
                OfferItems = offerItems,
                StockCode = EntrustInfo.StockCode,
                EffectType = '1'
            };
            this.EventAggregator.GetEvent<PubSubEvent<EntrustQueueMessage>>().Publish(message);
        }
        private WithdrawRequest GetWithdrawRequest(EntrustQryResponse e)
        {
            // The request is bound to SecuUser and carries only the order's EntrustNo, EntrustProp
            // and ExchangeType.
            return new WithdrawRequest(this.SecuUser) { EntrustNo = e.EntrustNo, EntrustProp = e.EntrustProp, ExchangeType = e.ExchangeType };
        }
        #endregion

    }

    #endregion
}
