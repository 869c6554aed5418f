/*
 * Keeps a list of pending buy orders that each wait on a stock's price, and sends a real buy order
 * for a row once the live price drops below that row's trigger. Rows come from three places: a
 * saved per-account JSON file read in the constructor, the add window through
 * BuryBuyEntrustMessage, and a CSV file whose codes are checked one by one with the trading API.
 * When the window opens, Init subscribes to quote snapshots, order updates and error callbacks.
 * For running rows, QuoteAdapter_OnPublished prices the order and sends it. It also records the
 * request id in _buyEntrustInfoDic, so later order updates and errors can be matched back to that
 * row. _locker guards the shared row list and the dictionary, because quote and API callbacks can
 * arrive off the UI thread.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QUABERIX.Adapter.Quote;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 埋单买入
    /// </summary>
    [Export("BuryBuyEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BuryBuyEntrustViewModel : ToolPlugin
    {
        #region 字段属性
        /// <summary>
        /// 委托价格间隔
        /// </summary>
        public double EntrustPriceInterval
        {
            // Price step for the stock being triggered. The quote handler sets it again just
            // before it prices each order, so it holds the step of the most recently triggered
            // row, not a per-row value.
            get { return this.GetValue<double>(() => EntrustPriceInterval); }
            set { this.SetValue<double>(() => EntrustPriceInterval, value); }
        }

        /// <summary>
        /// 下降比例
        /// </summary>
        public double? FallRatio
        {
            // Default fall ratio copied into rows created by the batch CSV import; BatchAddCommand
            // refuses to run while it is null or 0.
            get { return this.GetValue<double?>(() => FallRatio); }
            set { this.SetValue<double?>(() => FallRatio, value); }
        }

        /// <summary>
        /// 价格属性
        /// </summary>
        public GearPriceType PriceProp
        {
            // Default price level (last price or a bid/offer level) that GetEntrustPrice reads
            // when a batch-imported row fires.
            get { return this.GetValue<GearPriceType>(() => PriceProp); }
            set { this.SetValue<GearPriceType>(() => PriceProp, value); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double? EntrustPrice
        {
            get { return this.GetValue<double?>(() => EntrustPrice); }
            set { this.SetValue<double?>(() => EntrustPrice, value); }
        }

        /// <summary>
        /// 价格档位
        /// </summary>
        public int? PriceOffset
        {
            // Default number of price steps added to the chosen price. Null blocks the batch
            // import but 0 is allowed; a negative value prices below the chosen level.
            get { return this.GetValue<int?>(() => PriceOffset); }
            set { this.SetValue<int?>(() => PriceOffset, value); }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int? EntrustAmount
        {
            // Default order quantity for batch-imported rows; null or 0 blocks the batch import.
            get { return this.GetValue<int?>(() => EntrustAmount); }
            set { this.SetValue<int?>(() => EntrustAmount, value); }
        }

        /// <summary> 
        /// 埋单买入
        /// </summary>
        public ObservableCollection<BuryBuyEntrustInfo> BuryBuyEntrustInfos
        {
            // Shared row list. The quote handler, message handler and save read or change it under
            // _locker. DeleteCommand replaces it with a new collection rather than removing items.
            get { return this.GetValue<ObservableCollection<BuryBuyEntrustInfo>>(() => BuryBuyEntrustInfos); }
            set { this.SetValue<ObservableCollection<BuryBuyEntrustInfo>>(() => BuryBuyEntrustInfos, value); }
        }

        /// <summary> 
        /// 委托查询响应信息
        /// </summary>
        public ObservableCollection<EntrustQryResponse> EntrustQryResponses
        {
            // Results shown for orders this window sent: one row per request id from order
            // updates, plus a separate row for every error callback.
            get { return this.GetValue<ObservableCollection<EntrustQryResponse>>(() => EntrustQryResponses); }
            set { this.SetValue<ObservableCollection<EntrustQryResponse>>(() => EntrustQryResponses, value); }
        }

        /// <summary>
        /// 是否全选
        /// </summary>
        public bool IsSelectedAll
        {
            get { return this.GetValue<bool>(() => IsSelectedAll); }

            set
            {
                // The callback passed to SetValue pushes the new value into IsChecked on every
                // current row, so toggling select-all checks or unchecks the whole list.
                this.SetValue<bool>(() => IsSelectedAll, value,
                    () =>
                    {
                        foreach (BuryBuyEntrustInfo info in this.BuryBuyEntrustInfos)
                        {
                            info.IsChecked = value;
                        }
                    });
            }
        }
        #endregion

        #region 构造方法
        /// <summary>
        /// 构造方法
        /// </summary>
        public BuryBuyEntrustViewModel()
        {
            // The lock object is created first, because LoadSwerveTradeData and later handlers
            // rely on it.
            this._locker = new object();
            this._listNewBuryBuyEntrust = new List<BuryBuyEntrustInfo>();
            this.BuryBuyEntrustInfos = new ObservableCollection<BuryBuyEntrustInfo>();
            this.EntrustQryResponses = new ObservableCollection<EntrustQryResponse>();
            this._buyEntrustInfoDic = new Dictionary<int, BuryBuyEntrustInfo>();
            // Runs in the constructor, so saved rows and their quote subscriptions exist before
            // the window opens. If a file is found, it replaces the empty collection just created.
            this.LoadSwerveTradeData();
            // Parsed from a constant. It is sent as PtEntrustSrc with both the stock lookup and
            // the buy order.
            this.TradeMenuId = int.Parse(Constant.TOOL_BURY_BUY_ENTRUST);
        }
        #endregion

        #region 重写方法
        /// <summary>
        /// 窗口打开方法
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            // Subscriptions are made on open, not in the constructor, so they pair with the
            // unsubscribes in OnClosed.
            Init();
        }

        /// <summary>
        /// 窗口关闭方法
        /// </summary>
        public override void OnClosed()
        {
            // Detaches every handler that Init attached, so a closed window no longer reacts to
            // quotes, errors or order updates.
            UnQuoteSubscribe();
            UfxCallback.OnErrorResponse -= UfxCallback_OnErrorResponse;
            this.EventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Unsubscribe(OnSecuEntrustUpdateMessage);
            this.EventAggregator.GetEvent<PubSubEvent<BuryBuyEntrustMessage>>().Unsubscribe(OnBuryBuyEntrustMessage);
            // Rows still running ('1') are saved as paused ('0'), so a reopened window never sends
            // orders until the user starts rows again.
            foreach (BuryBuyEntrustInfo info in this.BuryBuyEntrustInfos)
            {
                if (info.Status == '1')
                {
                    info.Status = '0';
                }
            }
            // Saves after the status reset, so the file holds the paused state.
            SaveBuryTradeData();
            base.OnClosed();
        }
        #endregion

        #region 命令属性
        /// <summary>
        /// 增加命令
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                // A new command object is created on every read of the property.
                return new DelegateCommand(() =>
                {
                    // Only one add window at a time. _viewModelAdd is cleared in
                    // OnBuryBuyEntrustMessage when the add window reports IsOpened false, and only
                    // then can another one open.
                    if (this._viewModelAdd == null)
                    {
                        this._viewModelAdd = new BuryBuyEntrustAddViewModel();
                        this.WindowManager.ShowWindow(this._viewModelAdd);
                    }
                });
            }
        }

        /// <summary>
        /// 修改命令
        /// </summary>
        public ICommand AlterCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    List<BuryBuyEntrustInfo> listCheckedInfo = this.BuryBuyEntrustInfos.Where(r => r.IsChecked).ToList();
                    if (listCheckedInfo.Count == 0)
                    {
                        MessageBox.Info("请先选择记录,后进行修改!", "提示");
                    }
                    else
                    {
                        // The dialog is prefilled from the first checked row only, but its result
                        // is applied to every checked row.
                        BuryBuyEntrustInfo info = listCheckedInfo.FirstOrDefault();
                        BuryBuyEntrustParaTempViewModel viewModel = new BuryBuyEntrustParaTempViewModel()
                        {
                            IsModify = true,
                            FallRatio = info.FallRatio,
                            PriceProp = info.PriceProp,
                            PriceOffset = info.PriceOffset,
                            EntrustAmount = info.EntrustAmount
                        };
                        this.WindowManager.ShowDialog(viewModel);
                        if (viewModel.DialogResult == true)
                        {
                            // Checked rows are read again after the dialog closes. A null fall
                            // ratio or offset becomes 0, while the amount is copied as given, null
                            // included.
                            List<BuryBuyEntrustInfo> listModifyInfo = this.BuryBuyEntrustInfos.Where(r => r.IsChecked).ToList();
                            listModifyInfo.ForEach(r =>
                            {
                                r.FallRatio = viewModel.FallRatio ?? 0;
                                r.PriceProp = viewModel.PriceProp;
                                r.PriceOffset = viewModel.PriceOffset ?? 0;
                                r.EntrustAmount = viewModel.EntrustAmount;
                            });
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    lock (this._locker)
                    {
                        // Builds the kept list (unchecked rows) under the lock, so a quote
                        // callback cannot read the collection while it is being filtered.
                        this._listNewBuryBuyEntrust = this.BuryBuyEntrustInfos.Where(r => !r.IsChecked).ToList();
                    }
                    Execute.OnUIThread(() =>
                    {
                        // Assigns a new collection instead of removing items. Later readers such
                        // as the quote handler and save see only the kept rows.
                        this.BuryBuyEntrustInfos = new ObservableCollection<BuryBuyEntrustInfo>(this._listNewBuryBuyEntrust);
                    });
                    // Runs the select-all callback over the new collection, which leaves every
                    // remaining row unchecked.
                    this.IsSelectedAll = false;
                });
            }
        }

        /// <summary>
        /// 暂停命令
        /// </summary>
        public ICommand StopCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    foreach (BuryBuyEntrustInfo info in this.BuryBuyEntrustInfos)
                    {
                        if (info.IsChecked)
                        {
                            // Pausing only changes the status; the quote handler then stops acting
                            // on the row, but prices keep updating.
                            info.Status = '0';
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 启动命令
        /// </summary>
        public ICommand StartCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    foreach (BuryBuyEntrustInfo info in this.BuryBuyEntrustInfos)
                    {
                        if (info.IsChecked)
                        {
                            // Only rows not already running get a new start time, so starting a
                            // running row again keeps its first InitDate.
                            if (info.Status != '1')
                            {
                                info.Status = '1';
                                info.InitDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 批量增加命令
        /// </summary>
        public ICommand BatchAddCommand
        {
            get
            {
                // Async delegate, so the stock lookups below are awaited one after another without
                // blocking the UI thread.
                return new DelegateCommand(async () =>
                {
                    // Checks run in order: fall ratio, offset, amount. The first one missing gets
                    // the message and the keyboard focus.
                    if ((this.FallRatio ?? 0) == 0)
                    {
                        MessageBox.Info("请先设置参数!", "提示");
                        this.FocusedElement = FocusedElement.TextBoxFallRadio;
                        return;
                    }
                    if (this.PriceOffset == null)
                    {
                        MessageBox.Info("请先设置参数!", "提示");
                        this.FocusedElement = FocusedElement.TextBoxPriceOffset;
                        return;
                    }
                    if ((this.EntrustAmount ?? 0) == 0)
                    {
                        MessageBox.Info("请先设置参数!", "提示");
                        this.FocusedElement = FocusedElement.TextBoxEntrustAmount;
                        return;
                    }
                    // Only .csv files are offered; cancelling the dialog does nothing.
                    OpenFileDialog dialog = new OpenFileDialog();
                    dialog.Filter = "csv(*.csv)|*.csv";
                    if (dialog.ShowDialog() == true)
                    {
                        // Returns null when the file cannot be opened or parsed; the user has
                        // already been shown a message in that case.
                        DataTable dt = this.ImportCSVFile(dialog.FileName);
                        if (dt != null)
                        {
                            foreach (DataRow row in dt.Rows)
                            {
                                // The first column of each data row is read as a stock code and
                                // left-padded to six digits, for example "1" becomes "000001". The
                                // header line was used for column names and is not looked up.
                                Reply<InputConfirmResponse> response = await this.GetInputConfirmResponse(row[0].ToString().PadLeft(6, '0'));
                                // Codes the lookup rejects are skipped without a message; the
                                // import goes on with the next row.
                                if (!response.HasError)
                                {
                                    // New rows take the current defaults and start paused ('0'),
                                    // so nothing fires until the user runs StartCommand.
                                    BuryBuyEntrustInfo info = new BuryBuyEntrustInfo()
                                    {
                                        StockCode = response.Response.StockCode,
                                        StockName = response.Response.StockName,
                                        ExchangeType = response.Response.ExchangeType,
                                        MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(response.Response.ExchangeType),
                                        FallRatio = this.FallRatio ?? 0,
                                        PriceOffset = this.PriceOffset ?? 0,
                                        EntrustAmount = this.EntrustAmount,
                                        Status = '0',
                                        PriceProp = this.PriceProp,
                                    };
                                    // Subscribes before the row is added, so snapshots for the
                                    // code start flowing to QuoteAdapter_OnPublished.
                                    QuoteHelper.SubscribeSnapshot(new QuoteCode(info.StockCode, info.MarketCode), this);
                                    // The add runs on the UI thread because the collection is
                                    // bound, and under the lock because quote callbacks filter the
                                    // same collection.
                                    Execute.OnUIThread(() =>
                                    {
                                        lock (this._locker)
                                        {
                                            this.BuryBuyEntrustInfos.Add(info);
                                        }
                                    });
                                }
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 参数设置命令
        /// </summary>
        public ICommand ParamSetCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The dialog opens with the current defaults and IsModify false, so it edits
                    // the defaults and no rows.
                    BuryBuyEntrustParaTempViewModel viewModel = new BuryBuyEntrustParaTempViewModel()
                    {
                        FallRatio = this.FallRatio,
                        PriceOffset = this.PriceOffset,
                        PriceProp = this.PriceProp,
                        IsModify = false,
                        EntrustAmount = this.EntrustAmount
                    };
                    this.WindowManager.ShowDialog(viewModel);
                    // The defaults change only when the dialog is confirmed; cancelling keeps the
                    // old values.
                    if (viewModel.DialogResult == true)
                    {
                        this.FallRatio = viewModel.FallRatio;
                        this.PriceProp = viewModel.PriceProp;
                        this.PriceOffset = viewModel.PriceOffset;
                        this.EntrustAmount = viewModel.EntrustAmount;
                    }
                });
            }
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Attaches the order-update, error, add-window and quote handlers; OnClosed detaches
            // the same set.
            EventSubscribe();
            EntrustErrorMsgHandle();
            MessageSubscribe();
            QuoteSubscribe();
        }

        /// <summary>
        /// 行情订阅
        /// </summary>
        public void QuoteSubscribe()
        {
            // One handler receives snapshots for every subscribed code; QuoteAdapter_OnPublished
            // filters them by stock code.
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
        }

        /// <summary>
        /// 行情取消订阅
        /// </summary>
        private void UnQuoteSubscribe()
        {
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
        }

        /// <summary>
        /// 消息订阅
        /// </summary>
        private void MessageSubscribe()
        {
            this.EventAggregator.GetEvent<PubSubEvent<BuryBuyEntrustMessage>>().Subscribe(OnBuryBuyEntrustMessage);
        }

        /// <summary>
        /// 事件订阅
        /// </summary>
        private void EventSubscribe()
        {
            this.EventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Subscribe(OnSecuEntrustUpdateMessage);
        }

        /// <summary>
        /// 委托信息处理
        /// </summary>
        public void EntrustErrorMsgHandle()
        {
            // Attaches the error handler; OnClosed detaches it.
            UfxCallback.OnErrorResponse += UfxCallback_OnErrorResponse;
        }

        /// <summary>
        /// 委托消息响应
        /// </summary>
        /// <param name="response">委托查询响应信息</param>
        private void OnOrderUpdateInfo(EntrustQryResponse response)
        {
            BuryBuyEntrustInfo buyEntrustInfo;
            lock (this._locker)
            {
                // Only responses whose request id was stored by QuoteAdapter_OnPublished belong to
                // this window; all others are ignored.
                this._buyEntrustInfoDic.TryGetValue(response.RequestId, out buyEntrustInfo);
            }
            if (buyEntrustInfo != null)
            {
                // The first update for a request id adds a row on the UI thread. Later updates for
                // the same id only change its EntrustStatus, so each order keeps one row.
                EntrustQryResponse entrustQryResponse = this.EntrustQryResponses.ToList().Find(e => e.RequestId == response.RequestId);
                if (entrustQryResponse == null)
                {
                    Execute.OnUIThread(() =>
                    {
                        this.EntrustQryResponses.Add(response);
                    });
                }
                else
                {
                    entrustQryResponse.EntrustStatus = response.EntrustStatus;
                }
            }
        }

        /// <summary>
        /// 委托错误信息处理
        /// </summary>
        /// <param name="errorCode">错误码</param>
        /// <param name="errorInfo">错误信息</param>
        /// <param name="nodeId">节点id</param>
        /// <param name="requestId">类型请求id</param>
        private void UfxCallback_OnErrorResponse(int errorCode, string errorInfo, int nodeId, int requestId)
        {
            BuryBuyEntrustInfo buyEntrustInfo;
            lock (this._locker)
            {
                // Same lookup as order updates, so only errors for orders sent from this window
                // are shown.
                this._buyEntrustInfoDic.TryGetValue(requestId, out buyEntrustInfo);
            }
            if (buyEntrustInfo != null)
            {
                // A new row is built from the stored order details with the error text as
                // CancelInfo. It is added each time, so repeated errors for one request give
                // several rows.
                EntrustQryResponse entrustQryResponse = new EntrustQryResponse()
                {
                    StockCode = buyEntrustInfo.StockCode,
                    StockName = buyEntrustInfo.StockName,
                    EntrustPrice = buyEntrustInfo.EntrustPrice,
                    EntrustAmount = buyEntrustInfo.EntrustAmount ?? 0,
                    CancelInfo = errorInfo
                };
                Execute.OnUIThread(() =>
                {
                    this.EntrustQryResponses.Add(entrustQryResponse);
                });
            }
        }

        /// <summary>
        /// 价格梯度设置
        /// </summary>
        /// <param name="stockType">证券类型</param>
        /// <param name="exchangeType">交易所类型</param>
        private void SetEntrustPriceInterval(string stockType, string exchangeType)
        {
            // The step depends on stock type, exchange and the user's node type.
            this.EntrustPriceInterval = TradeHelper.GetPriceStep(stockType, exchangeType, this.SecuUser.NodeType);
        }

        /// <summary>
        /// 行情通知
        /// </summary>
        /// <param name="sender">对象</param>
        /// <param name="snapshot">行情快照</param>
        private void QuoteAdapter_OnPublished(object sender, QUABERIX.Common.Models.QuoteSnapshot snapshot)
        {
            List<BuryBuyEntrustInfo> infoList = new List<BuryBuyEntrustInfo>();
            lock (this._locker)
            {
                // Rows are matched by stock code only. The filter runs under the lock because the
                // UI thread may add or replace rows at the same time.
                infoList = this.BuryBuyEntrustInfos.Where(e => e.StockCode == snapshot.ProdCode).ToList();
            }
            infoList.ForEach(e =>
            {
                // Every matching row gets the previous close and last price, whatever its status,
                // so paused rows still show live prices.
                e.BasePrice = (double)snapshot.PreClose;
                e.LastPrice = (double)snapshot.LastPrice;
            });
            // Only running rows ('1') are checked for a trigger.
            infoList.Where(e => e.Status == '1').ToList().ForEach(e =>
            {
                // Rows whose stock is not trading or is suspended get status '3'. From then on
                // they are no longer '1' and are not checked again until restarted.
                if (snapshot.TradeStatus == TradeStatus.UnTrading || snapshot.TradeStatus == TradeStatus.Suspension)
                {
                    e.Status = '3';
                    return;
                }
                // A last price at or below 0.001 is treated as no trade price yet; the row stays
                // running and waits for the next snapshot.
                if (DoubleHelper.DoubleLessThanEquals((double)snapshot.LastPrice, 0.001))
                {
                    return;
                }
                // The trigger fires only when the last price is strictly below TriggerPrice.
                // Status '2' is set at once, so the same row cannot fire a second order on a later
                // snapshot.
                if (DoubleHelper.DoubleLessThan((double)snapshot.LastPrice, e.TriggerPrice))
                {
                    e.Status = '2';
                    this.SetEntrustPriceInterval(MarketExchangeTypeHelper.MarketCodeToStockType(e.MarketCode), e.ExchangeType);
                    // This assignment looks the step up again by exchange type, giving the same
                    // step as the line above.
                    this.EntrustPriceInterval = TradeHelper.GetPriceStep(MarketExchangeTypeHelper.MarketCodeToStockType(e.MarketCode), e.ExchangeType, this.SecuUser.NodeType);
                    // Price is the chosen level plus offset times step. For example, bid one at
                    // 10.00 with offset 2 and step 0.01 gives 10.02, and offset -1 gives 9.99.
                    e.EntrustPrice = (double)this.GetEntrustPrice(snapshot, e.PriceProp) + e.PriceOffset * this.EntrustPriceInterval;
                    // A new request id is stored before sending, so a fast order update or error
                    // can already find the row. Dictionary.Add throws if the id is already a key.
                    e.RequestId = RequestId.New();
                    lock (this._locker)
                    {
                        this._buyEntrustInfoDic.Add(e.RequestId, e);
                    }
                    // The order is sent and the file saved at once, so the '2' status and computed
                    // price survive a restart.
                    this.BuryEntrust(e, e.RequestId);
                    this.SaveBuryTradeData();
                }
            });
        }

        /// <summary>
        /// 获取委托价格
        /// </summary>
        /// <param name="snapshot">快照</param>
        /// <param name="priceProp">价格属性</param>
        /// <returns>委托价格</returns>
        private decimal GetEntrustPrice(QuoteSnapshot snapshot, GearPriceType priceProp)
        {
            // Maps the chosen level to the snapshot, with bid or offer level n read at array index
            // n-1. LoadSwerveTradeData limits saved rows to the first five levels when the quote
            // level is not 2.
            switch (priceProp)
            {
                case GearPriceType.LastPrice:
                    return snapshot.LastPrice;
                case GearPriceType.BidOne:
                    return snapshot.BidInfos[0].Price;
                case GearPriceType.BidTwo:
                    return snapshot.BidInfos[1].Price;
                case GearPriceType.BidThree:
                    return snapshot.BidInfos[2].Price;
                case GearPriceType.BidFour:
                    return snapshot.BidInfos[3].Price;
                case GearPriceType.BidFive:
                    return snapshot.BidInfos[4].Price;
                case GearPriceType.BidSix:
                    return snapshot.BidInfos[5].Price;
                case GearPriceType.BidSeven:
                    return snapshot.BidInfos[6].Price;
                case GearPriceType.BidEight:
                    return snapshot.BidInfos[7].Price;
                case GearPriceType.BidNine:
                    return snapshot.BidInfos[8].Price;
                case GearPriceType.BidTen:
                    return snapshot.BidInfos[9].Price;
                case GearPriceType.OfferOne:
                    return snapshot.OfferInfos[0].Price;
                case GearPriceType.OfferTwo:
                    return snapshot.OfferInfos[1].Price;
                case GearPriceType.OfferThree:
                    return snapshot.OfferInfos[2].Price;
                case GearPriceType.OfferFour:
                    return snapshot.OfferInfos[3].Price;
                case GearPriceType.OfferFive:
                    return snapshot.OfferInfos[4].Price;
                case GearPriceType.OfferSix:
                    return snapshot.OfferInfos[5].Price;
                case GearPriceType.OfferSeven:
                    return snapshot.OfferInfos[6].Price;
                case GearPriceType.OfferEight:
                    return snapshot.OfferInfos[7].Price;
                case GearPriceType.OfferNine:
                    return snapshot.OfferInfos[8].Price;
                case GearPriceType.OfferTen:
                    return snapshot.OfferInfos[9].Price;
                // An unmatched price type gives 0, so the order price becomes just offset times
                // step.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// CSV文件转DataTable
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>dataTable</returns>
        public DataTable ImportCSVFile(string filePath)
        {
            // The first line becomes column names. Each later line is split on every comma into
            // one row. The text is read with the system default encoding.
            DataTable dataTable = new DataTable();
            FileStream fileStream;
            StreamReader streamReader;
            try
            {
                // Any failure to open the file is reported as the file being in use, and null is
                // returned.
                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                streamReader = new StreamReader(fileStream, Encoding.Default);
            }
            catch
            {
                MessageBox.Error("文件被占用，请先关闭该文件！!", "失败");
                return null;
            }
            string line;
            string[] strRow = null;
            string[] tableHead = null;
            int iTableCol = 0;

            bool bIsFirstRow = true;
            try
            {
                while ((line = streamReader.ReadLine()) != null)
                {
                    if (bIsFirstRow)
                    {
                        // The column count is fixed by the header; every data line is read against
                        // it.
                        tableHead = line.Split(',');
                        bIsFirstRow = false;
                        iTableCol = tableHead.Length;
                        for (int i = 0; i < iTableCol; i++)
                        {
                            DataColumn column = new DataColumn(tableHead[i]);
                            //列名
                            dataTable.Columns.Add(column);
                        }
                    }
                    else
                    {
                        // A line with fewer fields than the header throws on indexing and ends in
                        // the format error below; extra fields are ignored.
                        strRow = line.Split(',');
                        DataRow row = dataTable.NewRow();
                        for (int j = 0; j < iTableCol; j++)
                        {
                            row[j] = strRow[j];
                        }
                        dataTable.Rows.Add(row);
                    }
                }
            }
            catch
            {
                // On a parse error the reader and stream are closed, a message is shown and null
                // is returned, so no partial table reaches the caller.
                streamReader.Close();
                fileStream.Close();
                MessageBox.Error("csv文件格式不正确！", "失败");
                return null;
            }
            streamReader.Close();
            fileStream.Close();
            // strRow is set only if at least one data line was read. The sort changes only
            // DefaultView; dt.Rows, which BatchAddCommand walks, keeps the file order.
            if (strRow != null && strRow.Length > 0)
            {
                dataTable.DefaultView.Sort = tableHead[0] + " asc";
            }
            return dataTable;
        }

        /// <summary>
        /// 埋单买入下单
        /// </summary>
        /// <param name="buyEntrustInfo">买入委托信息</param>
        /// <param name="requestId">类型请求id</param>
        /// <returns>请求id</returns>
        private int BuryEntrust(BuryBuyEntrustInfo buyEntrustInfo, int requestId)
        {
            // Builds the buy order from the row. EntrustAmount.Value throws if the row has no
            // amount, so rows must carry one before they can fire.
            EntrustRequest request = new EntrustRequest(this.SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, this.SecuUser),
                ExchangeType = buyEntrustInfo.ExchangeType,
                StockCode = buyEntrustInfo.StockCode,
                StockName = buyEntrustInfo.StockName,
                EntrustAmount = buyEntrustInfo.EntrustAmount.Value,
                EntrustPrice = buyEntrustInfo.EntrustPrice,
                EntrustBs = '1',
                EntrustProp = Constant.DEAL_ENTRUST_PROP,
                PtEntrustSrc = this.TradeMenuId,
                OpStation = GetOpStation(this.SecuUser)
            };
            // Sent asynchronously. The outcome comes back through the order-update message or the
            // error callback, matched by requestId.
            this.SecuUser.Api.EntrustAsync(request, requestId);
            // Returns the id it was given; QuoteAdapter_OnPublished ignores the result.
            return requestId;
        }

        /// <summary>
        /// 获取输入确认响应信息
        /// </summary> 
        /// <param name="stockCode">股票代码</param>
        private async Task<Reply<InputConfirmResponse>> GetInputConfirmResponse(string stockCode)
        {
            InputConfirmRequest icRequest = new InputConfirmRequest(this.SecuUser)
            {
                EntrustProp = Constant.DEAL_ENTRUST_PROP,
                StockCode = stockCode,
                PtEntrustSrc = this.TradeMenuId,
            };
            // The lookup goes through the company service chosen for the current user;
            // BatchAddCommand skips codes whose reply has an error.
            return await CompanyService.Instance.GetCompany(this.SecuUser).GetStockInfo(icRequest);
        }

        #region 持久化数据存储
        /// <summary>
        /// 加载埋单买入
        /// </summary>
        public void LoadSwerveTradeData()
        {
            // One file per fund account, for example account 123 uses "BuryBuyEntrust_123.swvz".
            // If nothing is loaded, the empty collection from the constructor stays.
            ObservableCollection<BuryBuyEntrustInfo> collet = DataHelper.LoadUserToolJsonData<ObservableCollection<BuryBuyEntrustInfo>>(string.Format("BuryBuyEntrust_{0}.swvz", this.SecuUser.FundAccount));
            if (collet != null)
            {
                this.BuryBuyEntrustInfos = collet;
                // Both branches subscribe each row and pause running rows. Only the branch for any
                // quote level other than 2 also limits the saved price levels.
                if (QuaberixContext.QuoteAdapter.GetQuoteLevel("HQLD") == 2)
                {
                    foreach (BuryBuyEntrustInfo info in this.BuryBuyEntrustInfos)
                    {
                        QuoteHelper.SubscribeSnapshot(info.StockCode, info.MarketCode, this);
                        // Saved running rows come back paused, so loading never sends orders by
                        // itself.
                        if (info.Status == '1')
                        {
                            info.Status = '0';
                        }
                    }
                }
                else
                {
                    foreach (BuryBuyEntrustInfo info in this.BuryBuyEntrustInfos)
                    {
                        QuoteHelper.SubscribeSnapshot(info.StockCode, info.MarketCode, this);
                        if (info.Status == '1')
                        {
                            info.Status = '0';
                        }
                        // By the enum's numeric order, any value above OfferFive becomes
                        // OfferFive, and any value strictly between BidFive and OfferOne becomes
                        // BidFive. This keeps GetEntrustPrice within the first five levels.
                        if (info.PriceProp > GearPriceType.OfferFive)
                        {
                            info.PriceProp = GearPriceType.OfferFive;
                        }
                        if (info.PriceProp > GearPriceType.BidFive && info.PriceProp < GearPriceType.OfferOne)
                        {
                            info.PriceProp = GearPriceType.BidFive;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 保存埋单买入数据
        /// </summary>
        public void SaveBuryTradeData()
        {
            // Writes the whole list under the lock, so a UI or quote change cannot alter it during
            // serialization. Type names are not written into the JSON.
            string fileName = string.Format("BuryBuyEntrust_{0}.swvz", this.SecuUser.FundAccount);
            lock (this._locker)
            {
                DataHelper.SaveUserToolJsonData<ObservableCollection<BuryBuyEntrustInfo>>(fileName, this.BuryBuyEntrustInfos, TypeNameHandling.None);
            }
        }
        #endregion

        #region 消息处理
        /// <summary>
        /// 埋单买入消息处理
        /// </summary>
        /// <param name="message">埋单买入消息</param>
        private void OnBuryBuyEntrustMessage(BuryBuyEntrustMessage message)
        {
            // A message may carry only the add window's open state with no row. The row, if
            // present, is added under the lock and its quotes are subscribed.
            if (message.BuryBuyEntrustInfo != null)
            {
                lock (this._locker)
                {
                    this.BuryBuyEntrustInfos.Add(message.BuryBuyEntrustInfo);
                }
                QuoteHelper.SubscribeSnapshot(new QuoteCode(message.BuryBuyEntrustInfo.StockCode, message.BuryBuyEntrustInfo.MarketCode), this);
            }
            // When the add window reports it closed, the reference is cleared so AddCommand can
            // open a new one.
            if (!message.IsOpened)
            {
                this._viewModelAdd = null;
            }
        }

        /// <summary>
        /// 委托信息响应处理
        /// </summary>
        /// <param name="message">消息事件</param>
        private void OnSecuEntrustUpdateMessage(SecuEntrustUpdateMessage message)
        {
            // Passes the order from the update message on to the request-id matching in
            // OnOrderUpdateInfo.
            OnOrderUpdateInfo(message.EntrustInfo);
        }
        #endregion
        #endregion

        #region 字段定义
        /// <summary>
        /// 新的埋单买入列表
        /// </summary>
        private List<BuryBuyEntrustInfo> _listNewBuryBuyEntrust;

        /// <summary>
        /// 对象锁
        /// </summary>
        private object _locker;

        /// <summary>
        /// 埋单买入增加视图模型
        /// </summary>
        private BuryBuyEntrustAddViewModel _viewModelAdd;

        /// <summary>
        /// 委托买入信息字典
        /// </summary>
        private Dictionary<int, BuryBuyEntrustInfo> _buyEntrustInfoDic;
        #endregion
    }
}
