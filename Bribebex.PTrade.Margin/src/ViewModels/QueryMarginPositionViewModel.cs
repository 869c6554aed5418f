/*
 * Shows the margin account's position list, keeps it refreshed, and lets the user send batch
 * clear-position orders for the checked rows. Positions are reloaded through QueryPositionInfo on
 * open, refresh and init, or replaced wholesale when a TimingUpdateMessage for the current fund
 * account arrives. Both paths try to keep the previously selected row, and QueryPositionInfo also
 * keeps the checked rows. The clear command reads the clear settings, asks for confirmation, sizes
 * each checked position by percentage or by fixed money value, splits sizes above the maximum into
 * pieces and sends them all in one BatchEntrust call. Double-clicking a row publishes its quote
 * code for linked order entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// Exported to MEF as an IPlugin under this contract name; NonShared gives each importer its
    /// own instance, so selection and check state are per view.
    /// </summary>
    [Export("QueryMarginPositionViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryMarginPositionViewModel : QueryPlugin, IQueryPositionPlugin
    {
        #region Property

        /// <summary>
        /// 是否清仓的激活状态
        /// </summary>
        public bool IsClearIdle
        {
            get { return GetValue<bool>(() => IsClearIdle); }
            set { SetValue(() => IsClearIdle, value); }
        }

        /// <summary>
        /// 清仓按钮的位置，现适用于融资融券
        /// </summary>
        public string ClearButtonLocation
        {
            get { return GetValue<string>(() => ClearButtonLocation); }
            set { SetValue(() => ClearButtonLocation, value); }
        }

        /// <summary>
        /// 持仓查询
        /// </summary>
        public ObservableCollection<PositionQryResponse> PositionInfos
        {
            get { return GetValue<ObservableCollection<PositionQryResponse>>(() => PositionInfos); }
            set { SetValue(() => PositionInfos, value); }
        }

        /// <summary>
        /// 选中的持仓信息
        /// </summary>
        public PositionQryResponse PositionInfo
        {
            get { return GetValue<PositionQryResponse>(() => PositionInfo); }
            set { SetValue(() => PositionInfo, value); }
        }

        /// <summary>
        /// 其中选择的持仓,用于查询历史表后的还原
        /// </summary>
        public PositionQryResponse OldSelectPositionInfo
        {
            get { return GetValue<PositionQryResponse>(() => OldSelectPositionInfo); }
            set { SetValue(() => OldSelectPositionInfo, value); }
        }

        /// <summary>
        /// 全部选中
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue<bool>(() => IsSelectedAll); }
            // The extra callback pushes the new value onto every row currently in PositionInfos;
            // rows loaded later keep their own IsChecked and are not affected by this flag.
            set { SetValue(() => IsSelectedAll, value, () => { foreach (var position in PositionInfos) position.IsChecked = value; }); }
        }
        /// <summary>
        /// 折扣下单的价格档位
        /// </summary>
        private Handicap HandicapPrice = 0;
        /// <summary>
        /// 1 means the clear quantity is ProportionAmt percent of the available amount; any other
        /// value means a fixed money amount of ProportionMoneyAmt. All four fields are refilled
        /// from settings by LoadHandicapParameter before each use.
        /// </summary>
        private int ProportionAmtType = 0;
        private double ProportionAmt = 0;
        private double ProportionMoneyAmt = 0;
        /// <summary>
        /// Set once in the constructor as '1' or '0' from a bool setting and copied into every
        /// clear request.
        /// </summary>
        private char registeSureFlag;
        #endregion

        #region Command

        /// <summary>
        /// 创建双击命令
        /// </summary>
        public ICommand RowDoubleClickCommand
        {
            get
            {
                // A new command is built on each get; it only forwards the currently selected row
                // to the double-click handler.
                return new DelegateCommand(RowDoubleClickAction);
            }
        }
        /// <summary>
        /// 双击事件
        /// </summary>
        private void RowDoubleClickAction()
        {
            PositionDoubleClickActionExDate(PositionInfo);
        }
        /// <summary>
        /// 清仓
        /// </summary>
        public ICommand ClearPositionCommand
        {
            get
            {
                // IsClearIdle is false while the confirmation dialogs run. BatchPlaceOrder is
                // async void and is not awaited, so the flag returns to true once the dialogs
                // finish, possibly before the batch order reply arrives.
                return new AsyncCommand(async () =>
                {
                    //清仓置灰
                    IsClearIdle = false;
                    await ConfirmClearPosition();
                    IsClearIdle = true;
                });
            }
        }

        /// <summary>
        /// 清仓确认
        /// </summary>
        private async Task ConfirmClearPosition()
        {
            //折扣下单获取配置数据
            LoadHandicapParameter();
            //清仓确认
            var messageInfo1 = "";
            // The prompt describes the sizing rule that SplitCalculationVol will apply, so it must
            // use the same ProportionAmtType test.
            if (ProportionAmtType == 1)
            {
                messageInfo1 = String.Format("可用数量×{1}%的清仓", HandicapPrice.EnumToDesc(), ProportionAmt);
            }
            else
            {
                messageInfo1 = String.Format("市值固定在{0}:{1}的清仓", HandicapPrice.EnumToDesc(), ProportionMoneyAmt);
            }
            // A first Yes clears at once; a No falls through to a second prompt offering the
            // settings screen, and a No there ends the flow without ordering.
            if (MessageBoxResult.Yes == MessageBox.Confirm(messageInfo1, "确认下单"))
            {
                //清仓
                NomalClaer();
            }
            else if (MessageBoxResult.Yes == MessageBox.Confirm("开启清仓设置界面，请自行操作", "确认下单"))
            {
                //开启清仓设置界面
                var screen = IoC.Get<IScreen>(Constant.PLUGIN_SYSTEM_SETTING);
                SettingMenuSelectMessage selectMessage = new SettingMenuSelectMessage()
                {
                    IsParentMenu = false,
                    SelectMeunName = "融券－融券设置"
                };

                // Published before the dialog opens so the settings screen can land on the margin
                // setting page named here.
                EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(selectMessage);
                WindowManager.ShowDialog(screen, null, true, false);
                //重新确认
                await ConfirmClearPosition();
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public QueryMarginPositionViewModel()
            : base()
        {
            // Read here, not at order time, so changing this setting takes effect only for a newly
            // created view model.
            this.registeSureFlag = SettingService.Read<bool>(PtradeSettingNames.FORCE_REGISTE_SURE_FLAG) ? '1' : '0';
            this.ClearButtonLocation = SettingService.Read<string>(PtradeSettingNames.MarginClearPosition);
            // Starts with an empty collection so IsSelectedAll and the checked-row scan in
            // QueryPositionInfo have a list to enumerate before the first query returns.
            this.PositionInfos = new ObservableCollection<PositionQryResponse>();
            this.IsClearIdle = true;
        }

        #endregion

        #region Subject

        /// <summary>
        /// 注册事件
        /// </summary>
        private void RegistEvent()
        {
            // Runs on a background thread and only for messages whose fund account matches
            // CreUser. The selected row is matched in the current list by stock code and exchange
            // type before the whole list is replaced with the trading data's collection.
            SubscribeMessage<TimingUpdateMessage>(u =>
            {
                if (null != this.PositionInfos && null != this.PositionInfo)
                {
                    OldSelectPositionInfo = PositionInfos.FirstOrDefault(ext => ext.StockCode == PositionInfo.StockCode &&
                                                                                ext.ExchangeType == PositionInfo.ExchangeType);
                }
                PositionInfos = CreUser.TradeData.PositionInfos;
            },
            filter: u => null != CreUser && u.FundAccount == CreUser.FundAccount,
            threadOption: ThreadOption.BackgroundThread);

            //处理初始化事件
            SubscribeMessage<InitDataMessage>(async u => await OnHandleInit(), null,
                threadOption: ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// 处理清仓
        /// </summary>
        private void NomalClaer()
        {
            // The emptiness check uses the trading data's collection, while the rows to clear are
            // the checked rows of the displayed PositionInfos.
            if (CreUser.TradeData.PositionInfos.Count == 0)
            {
                return;
            }
            LoadHandicapParameter();
            var allStockData = PositionInfos.Where(e => e.IsChecked).ToList();
            List<PositionQryResponse> stockDataSplit = new List<PositionQryResponse>();
            if (allStockData.Count > 0)
            {
                foreach (var stockInfo in allStockData)
                {
                    int EntrustAmount;//清仓数量
                    var isSplit = SplitCalculationVol(stockInfo, out EntrustAmount);
                    if (isSplit)
                    {
                        // AShare rows use 200 as the minimum piece and 50000 as the target piece
                        // size; other stock types use 100 and 1000000.
                        var x1Amount = stockInfo.StockType == StockTypes.AShare ? 200 : 100;
                        var x2Amount = stockInfo.StockType == StockTypes.AShare ? 50000 : 1000000;
                        var step = TradeHelper.GetAmountStep(stockInfo.StockType, stockInfo.ExchangeType, CreUser.NodeType);
                        // Example: EntrustAmount 120100, min 200, step 100, target 50000 gives
                        // pieces 50000, 50000 and 20100, each sent as its own order.
                        var pieces = FixedAmountSplit(EntrustAmount, x1Amount, step, x2Amount);
                        for (int i = 0; i < pieces.Count; i++)
                        {
                            // Each piece becomes a new row carrying only the identifying fields
                            // and the piece amount as EnableAmount, which BatchPlaceOrder reads as
                            // the order quantity.
                            var position = new PositionQryResponse
                            {
                                ExchangeType = stockInfo.ExchangeType,
                                StockAccount = stockInfo.StockAccount,
                                StockCode = stockInfo.StockCode,
                                StockName = stockInfo.StockName,
                                EnableAmount = pieces[i]
                            };

                            stockDataSplit.Add(position);
                        }
                    }
                    else
                    {
                        var position = new PositionQryResponse
                        {
                            ExchangeType = stockInfo.ExchangeType,
                            StockAccount = stockInfo.StockAccount,
                            StockCode = stockInfo.StockCode,
                            StockName = stockInfo.StockName,
                            EnableAmount = EntrustAmount,
                        };
                        stockDataSplit.Add(position);
                    }
                }
                BatchPlaceOrder(stockDataSplit);
            }
            else
            {
                // Reached when nothing is checked; no order is sent.
                MessageBox.Info("请选择要清仓的股票", "提示");
            }
        }

        /// <summary>
        /// 判断是否需要拆分下单
        /// </summary>
        /// <returns></returns>
        private bool SplitCalculationVol(PositionQryResponse data, out int Volume)
        {
            // The step is the lot size from TradeHelper and max is the largest single order for
            // this margin entrust property; quantities are always rounded down to a whole number
            // of steps.
            var step = TradeHelper.GetAmountStep(data.StockType, data.ExchangeType, CreUser.NodeType);
            var max = TradeHelper.GetAmountMax(data.StockType, data.ExchangeType, Keys.ENTRUST_PROP_MARGIN_SPECIAL, CreUser.NodeType);

            if (this.ProportionAmtType == 1)
            {
                // Example: EnableAmount 1250 and ProportionAmt 50 give 625, rounded down with step
                // 100 to 600; the result is true only when 600 exceeds max.
                Volume = ((int)(data.EnableAmount * ProportionAmt / 100) / step) * step;
                if (Volume > max)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Example: ProportionMoneyAmt 10000 and LastPrice 3.3 give 3030 after truncation,
                // then 3000 with step 100.
                Volume = ((int)(ProportionMoneyAmt / data.LastPrice) / step) * step;
                if (Volume > max)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }
        /// <summary>
        /// Cuts total into pieces of fixedAmount, with the remainder as the last piece. If at least
        /// one full piece is taken, the remainder is never below min, because the loop stops while
        /// the leftover is still at least min.
        /// </summary>
        public List<int> FixedAmountSplit(int total, int min, int unit, int fixedAmount)
        {
            var splitList = new List<int>();
            if (fixedAmount < min)
            {
                // A target below min is raised to min as it stands, without rounding to unit; a
                // target at or above min is rounded down to a multiple of unit.
                fixedAmount = min;
            }
            else
            {
                fixedAmount = fixedAmount / unit * unit;
            }
            // Example: total 250000 and fixedAmount 50000 take four pieces, then stop because
            // 50000 minus 50000 is below min, so the last piece is also 50000.
            while (total - fixedAmount >= min)
            {
                total -= fixedAmount;
                splitList.Add(fixedAmount);
            }
            // The remainder is always added, so the list is never empty; if total is smaller than
            // fixedAmount plus min, it holds total as its only piece.
            splitList.Add(total);
            return splitList;
        }
        /// <summary>
        /// 批量下单
        /// </summary>
        private async void BatchPlaceOrder(List<PositionQryResponse> stockInfos)
        {
            var requests = new List<MarginEntrustRequest>();
            var messageInfo = string.Empty;
            stockInfos.ForEach(stockInfo =>
            {
                // Rows with no quote snapshot are skipped entirely: they are neither ordered nor
                // listed in the zero-quantity message.
                var snapshot = QuoteHelper.GetSnapshot(stockInfo.StockCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(stockInfo.ExchangeType));

                if (snapshot != null)
                {
                    if (stockInfo.EnableAmount > 0)
                    {
                        var request = new MarginEntrustRequest(CreUser)
                        {
                            ExchangeType = stockInfo.ExchangeType,
                            StockAccount = stockInfo.StockAccount,
                            EntrustBs = '2',
                            EntrustProp = Keys.ENTRUST_PROP_MARGIN_SPECIAL,
                            EntrustType = '9',
                            AssetProp = CreUser.AssetProp,
                            RegisteSureFlag = registeSureFlag,
                            CashGroupProp = '1',
                            StockCode = stockInfo.StockCode,
                            StockName = stockInfo.StockName,
                            EntrustPrice = HandicapPrice == Handicap.NO_HANDICAP ? 1d : QuoteHelper.GetHandicapPrice(snapshot, HandicapPrice),
                            EntrustAmount = stockInfo.EnableAmount,
                            PtEntrustSrc = TradeMenuId
                        };
                        requests.Add(request);
                    }
                    else if (messageInfo.IsEmpty())
                    {
                        messageInfo = stockInfo.StockCode;
                    }
                    else
                    {
                        messageInfo += string.Format("、{0}", stockInfo.StockCode);
                    }
                }
            });

            // The zero-quantity notice is shown before the batch is sent, and the remaining
            // requests are still ordered.
            if (!messageInfo.IsEmpty())
            {
                MessageBox.Info(string.Format("{0}可卖数量为0，不执行清仓", messageInfo), "提示");
            }

            if (requests.Count > 0)
            {
                // All pieces and positions go out in one batch call; the success dialog shows the
                // count of successful entries the reply reports, not the number of requests.
                var response = await CreUser.BatchEntrust(requests);
                if (response.HasError)
                {
                    MessageBox.Error(response.ErrorInfo, "错误");
                }
                else
                {
                    MessageBox.Success(string.Format("清仓成功{0}笔", response.Response.SuccessNum), "成功");
                }
            }
        }
        /// <summary>
        /// 查询持仓
        /// </summary>
        private async Task QueryPositionInfo(bool isPopError = true)
        {
            if (null != CreUser)
            {
                // On error the list is cleared, and the error dialog is suppressed for the silent
                // init query.
                var reply = await CreUser.TradeData.QueryPositionInfo();
                if (reply.HasError)
                {
                    //清空列表
                    PositionInfos = new ObservableCollection<PositionQryResponse>();
                    //弹出错误
                    if (isPopError)
                    {
                        MessageBox.Error(reply.ErrorInfo, "错误");
                    }
                }
                else
                {
                    var _records = CreUser.TradeData.GetPositionInfos(Filter);

                    HashSet<PositionDictionaryKey> keyDictionary = new HashSet<PositionDictionaryKey>();

                    // The previous selection is re-found in the new records by stock code and
                    // exchange type, and becomes null when that position is gone.
                    this.OldSelectPositionInfo = this.PositionInfo;
                    if (this.OldSelectPositionInfo != null)
                    {
                        this.OldSelectPositionInfo = _records.FirstOrDefault(IsSameAsOldSelect);
                    }

                    // Checked rows are keyed by fund account, stock code, exchange type and stock
                    // account; HashSet.Add returning false on a new record means its key was
                    // checked before, so the check mark carries over.
                    foreach (var position in PositionInfos)
                    {
                        if (position.IsChecked)
                        {
                            keyDictionary.Add(new PositionDictionaryKey(position.FundAccount, position.StockCode, position.ExchangeType, position.StockAccount));
                        }
                    }

                    foreach (var position in _records)
                    {
                        if (!keyDictionary.Add(new PositionDictionaryKey(position.FundAccount, position.StockCode, position.ExchangeType, position.StockAccount)))
                        {
                            position.IsChecked = true;
                        }
                    }

                    //刷新列表
                    PositionInfos = _records;
                }
            }

        }

        /// <summary>
        /// 加载折扣下单参数
        /// </summary>
        private void LoadHandicapParameter()
        {
            // Settings are re-read on every call so each clear uses the latest price level and
            // sizing rule.
            this.HandicapPrice = SettingService.Read<Handicap>(PtradeSettingNames.MARGIN_GUZE_DYNAMIC_HANDICAP);
            ProportionAmt = SettingService.Read<double>(PtradeSettingNames.MARGIN_BUY_PROPORTION_NUM);
            ProportionMoneyAmt = SettingService.Read<double>(PtradeSettingNames.MARGIN_FIXED_MONEY_AMOUNT);
            this.ProportionAmtType = SettingService.Read<int>(PtradeSettingNames.MARGIN_BUY_PROPORTION_TYPE);
        }

        /// <summary>
        /// 定时刷新
        /// </summary>
        protected override async Task Refresh()
        {
            await QueryPositionInfo();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected override async Task HandleInit()
        {
            // The init query passes false so a failing first load clears the list without showing
            // an error dialog.
            await QueryPositionInfo(isPopError: false);
        }

        /// <summary>
        /// 是否与之前选中的持仓相同
        /// </summary>
        private bool IsSameAsOldSelect(PositionQryResponse ext)
        {
            // Compares only stock code and exchange type, so rows that differ in fund account or
            // stock account count as the same selection.
            return ext.StockCode == OldSelectPositionInfo.StockCode && ext.ExchangeType == OldSelectPositionInfo.ExchangeType;
        }

        /// <summary>
        /// 刷新用户的持仓表
        /// </summary>
        public override async void OnOpened()
        {
            // Subscriptions are set up on each open, and the first refresh is awaited right after.
            RegistEvent();
            //刷新请求
            await OnRefresh();
        }
        #endregion
        #region 双击联动

        /// <summary>
        /// 双击持仓联动下单
        /// </summary>
        private void PositionDoubleClickActionExDate(PositionQryResponse positionQryResponse)
        {
            // Nothing is published when no row is selected or when the run mode is lite or has no
            // quotes.
            if (positionQryResponse == null) return;
            if (RunModeExtensions.IsLiteOrNoQuote(Global.RunMode)) return;
            //快讯行情处理
            string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(positionQryResponse.ExchangeType);
            QuoteSnapshot quoteSnapshot = QuoteHelper.GetSnapshot(positionQryResponse.StockCode, marketCode);
            // A bool setting picks which of the two EntrustBS values the linked order window
            // receives.
            bool IsSell = SettingService.Read<bool>(MarginSettingNames.MACAU_CANCEL_AVAILABLE_SELL_LINK);
            // Without a snapshot nothing is published, because the quote code is built from the
            // snapshot's product and market codes, not from the row.
            if (null != quoteSnapshot)
            {
                EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>().Publish(new PositionDoubleClickMessage()
                {
                    QuoteCode = new QuoteCode(quoteSnapshot.ProdCode, quoteSnapshot.MarketCode),
                    EntrustBS = IsSell ? '2' : '1',
                    GroupId = this.GroupId,
                    Source = this.GuidId
                });
            }
        }
        #endregion

    }
}
