/*
 * Lists a trading account's entrusts and lets the user cancel them, one at a time or in a batch. A
 * selection message sets the trade id and business type. A one-shot timer then runs
 * QuantizationRefresh on a thread-pool thread, and each run reschedules the next. Each refresh
 * pages through today's entrusts twice, once with "unok" and once with "ok", and replaces the two
 * bound collections with freshly built lists. Commands and refreshes share a busy flag through
 * TryEnterBusy and IsIdle, so every path that enters busy must set IsIdle back to true.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export("QuantizationTradeEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuantizationTradeEntrustViewModel : Plugin
    {
        /// <summary>
        /// Set only by External_QuantizationTradeSelected; passed to every query and cancel call.
        /// </summary>
        private string _strTradeId;
        private string _strBusinessType;

        /// <summary>
        /// Rows from the "unok" query; the withdraw and check-all commands act only on this list.
        /// </summary>
        public ObservableCollection<QuantizationTradeEntrustData> QuantizationTradeEntrusts
        {
            get { return GetValue(() => QuantizationTradeEntrusts); }
            set { SetValue(() => QuantizationTradeEntrusts, value); }
        }

        /// <summary>
        /// Rows from the "ok" query, filled by SJSelect.
        /// </summary>
        public ObservableCollection<QuantizationTradeEntrustData> CYQuantizationTradeEntrusts
        {
            get { return GetValue(() => CYQuantizationTradeEntrusts); }
            set { SetValue(() => CYQuantizationTradeEntrusts, value); }
        }

        public Boolean IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value); }
        }

        public Int32 SelectedIndex
        {
            get { return GetValue(() => SelectedIndex); }
            set { SetValue(() => SelectedIndex, value); }
        }

        /// <summary>
        /// Being an expression-bodied property, this builds a new command on each read. Nothing
        /// happens when the row is null or not cancellable, or when tab 1 is selected.
        /// </summary>
        public ICommand SingleWithDrawCommand => new DelegateCommand<QuantizationTradeEntrustData>(
            (x) =>
            {
                if (x == null || !x.IsCanWithDraw)
                    return;

                if (SelectedIndex == 1)
                    return;

                if (!TryEnterBusy())
                    return;
                // Declining still reaches the IsIdle reset below, so the busy flag is never left
                // set.
                if (MessageBoxResult.Yes == MessageBox.Confirm($"是否要撤销合同号为 {GetEntrustNoView(x.EntrustNo)}", "Common_Confirm"))
                {
                    #region 撤消交易

                    // Text containing 深圳 maps to "ok" and text containing 上海 maps to "sh"; any
                    // other stock text sends null.
                    String strType = null;
                    if (x.Stock.Contains("深圳"))
                        strType = "ok";
                    else if (x.Stock.Contains("上海"))
                        strType = "sh";

                    QuantizationApiResult result = QuantizationStatic.GetApi().CancelTradeEntrust(_strTradeId, x.EntrustNo.ToString(), _strBusinessType, strType);
                    // A null result shows no message and triggers no refresh.
                    if (result != null)
                    {
                        if (result.ErrorNo == 0)
                            MessageBox.Success(result.ErrorInfo, "Common_Success");
                        else
                            MessageBox.Error(result.ErrorInfo, "Common_Error");

                        // Fires the timer at once so the list reflects the cancellation.
                        Refresh(0);
                    }

                    #endregion
                }
                IsIdle = true;
            }
        );

        public ICommand WithDrawCommand => new DelegateCommand(
            () =>
            {
                // Tab 1 is refused with a warning before the busy flag is taken, so no reset is
                // needed here.
                if (SelectedIndex == 1)
                {
                    MessageBox.Warn("当日委托不支持该操作", "提醒");
                    return;
                }

                if (!TryEnterBusy())
                    return;
                Boolean bIsHasCheck = false;
                // Finds the first checked, cancellable row and asks for confirmation once for the
                // whole batch; cancelling here must release the busy flag itself.
                foreach (QuantizationTradeEntrustData item in QuantizationTradeEntrusts)
                {
                    if (item.IsChecked && item.IsCanWithDraw)
                    {
                        if (MessageBoxResult.Yes != MessageBox.Confirm($"是否要批量撤销 ?", "Common_Confirm"))
                        {
                            IsIdle = true;
                            return;
                        }

                        bIsHasCheck = true;
                        break;
                    }
                }

                if (bIsHasCheck)
                {
                    #region 批量撤销

                    // nCount counts the rows attempted, and nSuccessCount counts those whose
                    // result has ErrorNo 0.
                    Int32 nCount = 0; Int32 nSuccessCount = 0;
                    foreach (QuantizationTradeEntrustData item in QuantizationTradeEntrusts)
                    {
                        if (item.IsChecked && item.IsCanWithDraw)
                        {
                            ++nCount;

                            String strType = null;
                            if (item.Stock.Contains("深圳"))
                                strType = "ok";
                            else if (item.Stock.Contains("上海"))
                                strType = "sh";

                            // With ?. a null result compares as null, which is not 0, so it counts
                            // as a failure.
                            if (0 == QuantizationStatic.GetApi().CancelTradeEntrust(_strTradeId, item.EntrustNo.ToString(), _strBusinessType, strType)?.ErrorNo)
                                ++nSuccessCount;
                        }
                    }

                    MessageBox.Info($"批量撤销完成，选中 {nCount}个，成功 {nSuccessCount}", "提示");
                    Refresh(0);

                    #endregion
                }
                else
                    MessageBox.Info($"未选中任何可进行撤销的单据", "提示");

                IsIdle = true;
            }
        );

        public ICommand RefreshCommand => new DelegateCommand(
            () =>
            {
                // Does nothing until a trade has been selected.
                if (_strTradeId == null || _strTradeId == "")
                    return;

                Refresh(0);
            }
        );

        public ICommand IsCheckedCommand => new DelegateCommand<Boolean>(
            (x) =>
            {
                // Unchecking any row on tab 0 clears the select-all box; checking a row never sets
                // it.
                if (SelectedIndex == 0 && x == false)
                {
                    if (IsSelectedAll != x)
                        IsSelectedAll = x;
                }
            }
        );

        public ICommand IsAllCheckedCommand => new DelegateCommand<Boolean>(
            (x) =>
            {
                // Pushes the select-all value onto every row of the withdrawable list, and only on
                // tab 0.
                if (SelectedIndex == 0)
                {
                    foreach (QuantizationTradeEntrustData item in QuantizationTradeEntrusts)
                    {
                        item.IsChecked = x;
                    }
                }
            }
        );

        /// <summary>
        /// Created disabled in OnOpened; Refresh only changes its due time, with the period always
        /// -1 so each tick fires once.
        /// </summary>
        private Timer _tmRefresh;

        private void External_QuantizationTradeSelected(QuantizationTradeSelectedMessage pBody)
        {
            // A repeat message for the same trade id is ignored, even if its business type
            // differs.
            if (pBody.TradeId != _strTradeId)
            {
                _strTradeId = pBody.TradeId;
                _strBusinessType = pBody.BusinessType;
                // Only these three business types start a refresh, matching the guard in
                // QuantizationRefresh.
                if (_strBusinessType == "backtest" || _strBusinessType == "okex_spot" || _strBusinessType == "okex_futures")
                    Refresh(0);
            }
        }

        public QuantizationTradeEntrustViewModel()
        {
            QuantizationTradeEntrusts = new ObservableCollection<QuantizationTradeEntrustData>();
            CYQuantizationTradeEntrusts = new ObservableCollection<QuantizationTradeEntrustData>();
        }

        public override void OnOpened()
        {
            // The guard keeps a reopened plugin from replacing the timer; the timer exists before
            // the subscription, so Refresh from a message is never a no-op.
            if (_tmRefresh == null)
                _tmRefresh = new Timer(QuantizationRefresh, null, -1, -1);

            IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<QuantizationTradeSelectedMessage>>().Subscribe(External_QuantizationTradeSelected);
        }

        /// <summary>
        /// Schedules a single tick after val milliseconds: 0 runs now, and the default re-polls a
        /// minute later. Before OnOpened it does nothing.
        /// </summary>
        private void Refresh(Int32 val = 60 * 1000)
        {
            _tmRefresh?.Change(val, -1);
        }

        private void SJSelect()
        {
            try
            {
                // Pages start at 1, and both date arguments are today's date in yyyy-MM-dd form.
                Int32 nCurrentPage = 1;
                ObservableCollection<QuantizationTradeEntrustData> monitors = new ObservableCollection<QuantizationTradeEntrustData>();
                while (true)
                {
                    QuantizationApiResult<QuantizationTradeEntrustInfos> apiResult = QuantizationStatic.GetApi().QueryTradeEntrust(_strTradeId, "ok", nCurrentPage, DateTime.Now.ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd"));
                    if (apiResult.ErrorNo == 0 && apiResult.Result.transaction != null)
                    {
                        foreach (QuantizationTradeEntrustInfo tradeRecord in apiResult.Result.transaction)
                        {
                            QuantizationTradeEntrustData data = new QuantizationTradeEntrustData();
                            data.IsChecked = false;
                            data.IsCanWithDraw = this.IsCanWithDraw(tradeRecord.status);
                            data.BusinessAmount = tradeRecord.business_amount;
                            data.BusinessPrice = tradeRecord.business_price;
                            data.EntrustBS = tradeRecord.type;
                            data.EntrustAmount = GetTradeAmount(tradeRecord.share);
                            data.EntrustTime = tradeRecord.date;
                            data.EntrustNo = tradeRecord.id;
                            data.EntrustPrice = tradeRecord.entrust_price;
                            data.StockPrice = tradeRecord.price;
                            data.Status = tradeRecord.status;
                            data.Stock = tradeRecord.stock;
                            monitors.Add(data);
                        }

                        // Paging stops on an empty page, at totalpage, or on an error or null
                        // transaction list; e.g. with totalpage 3 it fetches pages 1, 2 and 3.
                        if (apiResult.Result.transaction.Count <= 0 || nCurrentPage >= apiResult.Result.totalpage)
                            break;
                        else
                            nCurrentPage++;
                    }
                    else
                        break;
                }
                // The property is replaced only after every page is read; any exception, including
                // a null apiResult, leaves the old list in place.
                CYQuantizationTradeEntrusts = monitors;
            }
            catch { }
        }

        private void CXSelect()
        {
            try
            {
                Int32 nCurrentPage = 1;
                ObservableCollection<QuantizationTradeEntrustData> monitors = new ObservableCollection<QuantizationTradeEntrustData>();

                // Cleared up front because every rebuilt row starts unchecked.
                IsSelectedAll = false;

                while (true)
                {
                    QuantizationApiResult<QuantizationTradeEntrustInfos> apiResult = QuantizationStatic.GetApi().QueryTradeEntrust(_strTradeId, "unok", nCurrentPage, DateTime.Now.ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd"));
                    if (apiResult.ErrorNo == 0 && apiResult.Result.transaction != null)
                    {
                        foreach (QuantizationTradeEntrustInfo tradeRecord in apiResult.Result.transaction)
                        {
                            QuantizationTradeEntrustData data = new QuantizationTradeEntrustData();
                            data.IsChecked = false;
                            data.IsCanWithDraw = this.IsCanWithDraw(tradeRecord.status);
                            data.BusinessAmount = tradeRecord.business_amount;
                            data.BusinessPrice = tradeRecord.business_price;
                            data.EntrustBS = tradeRecord.type;
                            data.EntrustAmount = GetTradeAmount(tradeRecord.share);
                            data.EntrustTime = tradeRecord.date;
                            data.EntrustNo = tradeRecord.id;
                            data.EntrustPrice = tradeRecord.entrust_price;
                            data.StockPrice = tradeRecord.price;
                            data.Status = tradeRecord.status;
                            data.Stock = tradeRecord.stock;
                            monitors.Add(data);
                        }

                        if (apiResult.Result.transaction.Count <= 0 || nCurrentPage >= apiResult.Result.totalpage)
                            break;
                        else
                            nCurrentPage++;
                    }
                    else
                        break;
                }
                // Replaces the withdrawable list in one assignment, which also drops any checks
                // the user had set.
                QuantizationTradeEntrusts = monitors;
            }
            catch { }
        }

        /// <summary>
        /// Timer callback. A missing trade or an unsupported type stops polling entirely until a
        /// new selection calls Refresh.
        /// </summary>
        private void QuantizationRefresh(Object state)
        {
            if (_strTradeId == null || (_strBusinessType != "okex_spot" && _strBusinessType != "okex_futures" && _strBusinessType != "backtest"))
                return;

            // While a command holds the busy flag, this retries every 100 ms instead of skipping
            // the cycle.
            if (!TryEnterBusy())
            {
                Refresh(100);
                return;
            }

            CXSelect();
            SJSelect();
            // Rearms the one-minute poll before releasing the busy flag.
            Refresh();

            IsIdle = true;
        }

        /// <summary>
        /// Any of the four listed statuses blocks cancellation; every other value, including null,
        /// allows it.
        /// </summary>
        private Boolean IsCanWithDraw(String strStatus)
        {
            switch (strStatus)
            {
                case "已成交":
                case "已撤销":
                case "失败":
                case "废单": { return false; }
            }
            return true;
        }

        /// <summary>
        /// Takes the text starting two characters after the first "&gt;" and ending before the "/".
        /// For "a&gt; -300/500", "&gt;" is at 1 and "/" at 7, so Substring(3, 4) gives "-300",
        /// which returns 300. Missing markers, null or unparsable text return 0, never null.
        /// </summary>
        private Decimal? GetTradeAmount(String str)
        {
            try
            {
                Int32 nPos1 = str.IndexOf(">");
                Int32 nPos2 = str.IndexOf("/");
                return Math.Abs(Decimal.Parse(str.Substring(nPos1 + 2, nPos2 - nPos1 - 2)));
            }
            catch { return 0; }
        }
    }
}
