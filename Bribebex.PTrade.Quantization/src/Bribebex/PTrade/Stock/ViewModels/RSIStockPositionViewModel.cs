/*
 * Shows the account's stock holdings in a list, keeps the list current, and turns user actions on
 * it into published messages and sell orders. A busy flag guards refreshes and the clear-position
 * flow: TryBeginRefresh claims it under a lock, the monitor action sets it directly, and each of
 * them sets it back to true when it finishes. Refreshes come from opening the view, a three-second
 * timer limited to trading hours, and published InitData and TimingUpdate messages. All of them
 * end in Updata, which swaps in the trade module's position list and keeps row checks.
 * Clear-position reads the order settings, turns each checked holding into one or more sell
 * quantities, and sends them as one batch entrust.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// Exported to MEF under the contract name RSIStockPositionViewModel as an IPlugin; the
    /// NonShared policy gives every import its own instance, so the timer, subscriptions and busy
    /// flag belong to one view.
    /// </summary>
    [Export("RSIStockPositionViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class RSIStockPositionViewModel : QueryPlugin, IQueryPositionPlugin
    {
        /// <summary>
        /// 委托方向/价格
        /// </summary>
        private Handicap _handicap;
        /// <summary>
        /// 买入方式
        /// </summary>
        private int _buyWay;
        /// <summary>
        /// 买入金额
        /// </summary>
        private double _buyPrice;
        /// <summary>
        /// 比例
        /// </summary>
        private double _percentage;
        /// <summary>
        /// 自动刷新持仓
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// 刷新按钮开关
        /// </summary>
        private bool _isRefresh;
        /// <summary>
        /// 刷新开关锁
        /// </summary>
        private readonly object _refreshLock = new object();

        /// <summary>
        /// 持仓信息列表
        /// </summary>
        public ObservableCollection<PositionQryResponse> PositionInfos
        {
            // Updata replaces the whole collection rather than editing it in place, so bindings
            // see a new collection after each refresh.
            get => GetValue(() => PositionInfos);
            set => SetValue(() => PositionInfos, value);
        }
        /// <summary>
        /// 持仓信息
        /// </summary>
        public PositionQryResponse PositionInfo
        {
            // The refresh-position shortcut acts on this row, and Updata looks up its match in the
            // new list for OldSelectPositionInfo.
            get { return GetValue(() => PositionInfo); }
            set => SetValue(() => PositionInfo, value);
        }

        /// <summary>
        /// 是否显示清仓按钮
        /// </summary>
        public bool IsShowClearPosition
        {
            // Set once in the constructor; the clear button is hidden when Global.IsQryMode is
            // true.
            get => GetValue(() => IsShowClearPosition);
            set => SetValue(() => IsShowClearPosition, value);
        }

        /// <summary>
        /// 原来持仓信息
        /// </summary>
        public PositionQryResponse OldSelectPositionInfo
        {
            // Updata sets it to the row in the fresh list with the same stock code, exchange type
            // and stock account as PositionInfo. It is null when the holding is gone or nothing
            // was selected.
            get { return GetValue(() => OldSelectPositionInfo); }
            set => SetValue(() => OldSelectPositionInfo, value);
        }

        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                // The callback handed to SetValue copies the new value onto IsChecked of every row
                // in the current PositionInfos. Rows from a later refresh only get the checks that
                // Updata carries over.
                SetValue(() => IsSelectedAll, value, () =>
                {
                    foreach (var item in PositionInfos)
                    {
                        item.IsChecked = value;
                    }
                });
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RSIStockPositionViewModel()
        {
            // Only created here; the interval and Elapsed handler are set in OnOpened after the
            // first refresh, so the timer cannot tick before then.
            this._timer = new Timer();
            // True means no refresh or order flow currently holds the busy flag.
            this._isRefresh = true;
            IsShowClearPosition = !Global.IsQryMode;
            // Starts empty so IsSelectedAll and Updata can enumerate it before the first query
            // returns.
            PositionInfos = new ObservableCollection<PositionQryResponse>();
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public override async void OnOpened()
        {
            // Subscribes before awaiting the first refresh; the timer is configured and started
            // only after that refresh completes, and as an async void method its caller does not
            // wait for any of this.
            SubscriberEvent();
            await Refresh();
            // A tick every 3000 ms; Elapsed is raised on a thread-pool thread, so
            // UpdateEventHandle runs off the UI thread.
            _timer.Interval = 3000;
            _timer.Elapsed += UpdateEventHandle;
            _timer.Start();
        }

        /// <summary>
        /// 更新界面方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateEventHandle(object sender, ElapsedEventArgs e)
        {
            // Formats the local clock as HHmmss and parses it as a number, so 14:05:30 becomes
            // 140530 and falls in the afternoon window. The windows are 09:15:00–11:30:10 and
            // 13:00:00–15:00:10, both inclusive.
            var nowTradeTime = int.Parse(DateTime.Now.ToString("HHmmss"));
            //当前时间在交易时段才刷新
            if (((nowTradeTime >= 91500) && (nowTradeTime <= 113010)) || ((nowTradeTime >= 130000) && (nowTradeTime <= 150010)))
            {
                // A tick that finds the busy flag taken does nothing; missed refreshes are not
                // queued.
                QueryPositiondata();
            }
        }
        /// <summary>
        /// 快捷键处理
        /// </summary>
        /// <param name="shortcut"></param>
        /// <returns></returns>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // The refresh-position key publishes a quote-code message for the selected row instead
            // of querying positions. Every other key goes to the base class, and its result is
            // returned.
            var isProcess = false;
            switch (shortcut.Key)
            {
                case Constants.RefreshPositionShortcutKey:
                    RowLeftButtonClick(PositionInfo);
                    isProcess = true;
                    break;
                default:
                    isProcess = await base.HandleShortcut(shortcut);
                    break;
            }
            return isProcess;
        }
        /// <summary>
        /// 刷新接口，统一向交易模块请求数据并更新到界面来
        /// </summary>
        protected override async Task Refresh()
        {
            // Skipped entirely when another flow holds the busy flag. Unlike QueryPositiondata, a
            // failed query is shown in an error box, and the list is left as it was.
            if (TryBeginRefresh())
            {
                var position = await SecuUser.TradeData.QueryPositionInfo();
                if (position.HasError)
                {
                    MessageBox.Error(position.ErrorInfo);
                }
                else
                {
                    Updata();
                }
                // Released only after Updata has swapped in the new list.
                _isRefresh = true;
                await Task.Delay(1);
            }
        }

        /// <summary>
        /// 注册快捷键、版面事件
        /// </summary>
        private void SubscriberEvent()
        {
            //快捷键消息通知
            EventAggregator.GetEvent<PubSubEvent<ShortcutsMessage>>().Subscribe(obj =>
            {
                // Shortcut messages are filtered to this view's GroupId; only the refresh-position
                // key has an effect, through HandleEvent.
                HandleEvent(obj.ShortcutKey);

            }, sub => sub.GroupId == GroupId);

            // Every InitDataMessage triggers a full position query on the UI thread.
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(msg =>
            {
                QueryPositiondata();

            }, ThreadOption.UIThread);

            // Timing updates for this account's FundAccount only re-read the trade module's
            // positions through Updata. They make no new query and don't take the busy flag.
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Subscribe(msg =>
            {
                Updata();

            }, m => m.FundAccount == SecuUser.FundAccount, ThreadOption.UIThread);
        }
        /// <summary>
        /// 订阅选择股票消息事件
        /// </summary>
        private void SubscribeSelectStockEvent()
        {
            // Registers the same GroupId-filtered shortcut subscription that SubscriberEvent
            // registers.
            EventAggregator.GetEvent<PubSubEvent<ShortcutsMessage>>().Subscribe(obj =>
            {
                HandleEvent(obj.ShortcutKey);
            }, sub => sub.GroupId == GroupId);
        }
        /// <summary>
        /// 订阅键盘显示隐藏消息事件
        /// </summary>
        private void SubscribeKeyboardEvent()
        {
            // Registers the same InitDataMessage handler that SubscriberEvent registers.
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(msg =>
            {
                QueryPositiondata();
            }, ThreadOption.UIThread);
        }

        /// <summary>
        /// 双击行
        /// </summary>
        public DelegateCommand<PositionQryResponse> RowDoubleClickCommand
        {
            get
            {
                // Each read of the property builds a new command instance.
                return new DelegateCommand<PositionQryResponse>(RowDoubleClick);
            }
        }
        /// <summary>
        /// 单击行
        /// </summary>
        public DelegateCommand<PositionQryResponse> RowLeftButtonClickCommand
        {
            get
            {
                return new DelegateCommand<PositionQryResponse>(RowLeftButtonClick );
            }
        }
        /// <summary>
        /// 清仓命令
        /// </summary>
        public ICommand ClearPositionCommand
        {
            get
            {
                return new DelegateCommand(ClearPosition);
            }
        }
        /// <summary>
        /// 监控命令
        /// </summary>
        public ICommand MonitorCommand 
        {
            get
            {
                return new DelegateCommand(Monitor);
            }
        }
        /// <summary>
        /// 监控
        /// </summary>
        private void Monitor() 
        {
            try
            {
                // Sets the busy flag directly rather than through TryBeginRefresh, so it runs even
                // during a refresh, and refreshes started while it runs are skipped. The flag is
                // restored on every exit, including the catch.
                _isRefresh = false;
                if (PositionInfos == null || PositionInfos.Count <= 0)
                {
                    _isRefresh = true;
                    return;
                }
                string jsonStr = "";
                string exchangeType = "";
                // Walks the list from last to first, so checked rows appear in reverse display
                // order. Each row becomes code.market,name,amount followed by a bar; exchange type
                // "1" maps to sh and anything else to sz. For example, two checked rows give
                // "600000.sh,A,100|000001.sz,B,200" once the trailing bar is cut.
                for (int i = PositionInfos.Count - 1; i >= 0; i--)
                {
                    PositionQryResponse item = PositionInfos[i];
                    if (item.IsChecked)
                    {
                        exchangeType = item.ExchangeType == "1" ? "sh" : "sz";
                        jsonStr += item.StockCode + "." + exchangeType + "," + item.StockName + "," + item.EnableAmount + "|";
                    }
                }
                if (jsonStr != "")
                {
                    // Removes the bar added after the last entry.
                    jsonStr = jsonStr.Substring(0, jsonStr.Length - 1);
                    // Published with action code JT to subscribers of RSIStrategyMessage.
                    RSIStrategyMessage message = new RSIStrategyMessage() { Action = "JT", Message = jsonStr };
                    EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Publish(message);
                }
                else 
                {
                    MessageBox.Warn("请选择持仓记录！", "提示");
                }
                _isRefresh = true;
            }
            catch 
            {
                _isRefresh = true;
            }
        }
        /// <summary>
        /// 清仓
        /// </summary>
        private void ClearPosition()
        {
            //界面弹出
            var setWindow = IoC.Get<IScreen>(Constants.ClearPositionSettingName);

            //通知Shell窗口隐藏快捷菜单
            var msg = new SettingMenuSelectMessage { IsParentMenu = false, SelectMeunName = "../System/ClearPosition" };
            // The menu message goes out before the modal dialog opens. ShowDialog blocks until the
            // settings window closes, and the busy flag is only claimed after that.
            EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(msg);
            WindowManager.ShowDialog(setWindow);

            #region 执行操作
            // If a refresh is running, the flow ends here with no confirmation and no orders, even
            // though the settings dialog was already shown.
            if (!TryBeginRefresh())
            {
                return;
            }
            //弹出窗口，确认是否清仓
            var result = MessageBox.Confirm("确认清空持仓吗?", "虚拟仓清仓确认");
            // Any answer other than Yes releases the flag and sends nothing.
            if (result != MessageBoxResult.Yes)
            {
                _isRefresh = true;
                return;
            }
            // UpdataData reads the settings through LoadParams at this point, so values changed in
            // the dialog apply to these orders.
            UpdataData();
            _isRefresh = true;
            #endregion
        }
        /// <summary>
        /// 双击
        /// </summary>
        /// <param name="position"></param>
        private void RowDoubleClick(PositionQryResponse position)
        {
            if (position == null) return;
            // Builds the code plus ".sh" for exchange type "1" or ".sz" otherwise, then the name
            // with no separator, then a bar and the sellable amount. Stock 600000 named A with 500
            // sellable gives "600000.shA|500".
            string messageInfo = position.StockCode;
            if (position.ExchangeType == "1")
            {
 
                messageInfo += ".sh";
            }
            else
            {
                messageInfo += ".sz";
            }
            messageInfo += position.StockName;
            messageInfo = messageInfo + "|" + position.EnableAmount;
            var counterUserName = SettingService.Read<bool>(SettingConstants.CounterUserName);
            string marketName = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(position.ExchangeType);
            var msg = new PositionDoubleClickMessage
            {
                QuoteCode = new QUABERIX.Common.Models.QuoteCode(position.StockCode, marketName),
                GroupId = GroupId
            };
            // The quote message goes first, then the RSIStrategyMessage with action HG carrying
            // the built string.
            EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>().Publish(msg);
            RSIStrategyMessage message = new RSIStrategyMessage() { Action ="HG", Message =messageInfo};
            EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Publish(message);
        }
        /// <summary>
        /// 单击
        /// </summary>
        /// <param name="position"></param>
        private void RowLeftButtonClick(PositionQryResponse position) 
        {
            // A null row, such as when the shortcut fires with nothing selected, publishes
            // nothing.
            if (position == null) return;
            string marketName = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(position.ExchangeType);
            // Carries this view's GroupId and sets IsOnlyRefreshMarket.
            var msg = new H5QuoteCodeMessage
            {
                QuoteCode = new QUABERIX.Common.Models.QuoteCode(position.StockCode, marketName),
                IsOnlyRefreshMarket = true,
                GroupId = GroupId
            };
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(msg);
        }
        /// <summary>
        /// 卖出勾选的持仓
        /// </summary>
        private void UpdataData()
        {
            try
            {
                // Any exception in this method is swallowed by the empty catch, so a failure shows
                // no message.
                if (PositionInfos == null)
                {
                    return;
                }
                // Must run before GetHKEntrustAmountMax, which reads _buyWay, _percentage and
                // _buyPrice.
                LoadParams();
                var checkedPositions = PositionInfos.Where(m => m.IsChecked).ToList();
                List<PositionQryResponse>  stockPositionInfos = new List<PositionQryResponse>();
                List<PositionQryResponse> hkPositions = new List<PositionQryResponse>();
                // Exchange type "F" takes the Hong Kong connect path. Every checked
                // holding there with a positive sellable amount gets one entry whose quantity is
                // the step-rounded figure from GetHKEntrustAmountMax; HandleOrder later splits it
                // by the lot interval.
                checkedPositions.Where(o => (o.ExchangeType == "F" && o.EnableAmount > 0)).ToList().ForEach(e =>
                {
                    GetHKEntrustAmountMax(e, out int amount);
                    // 生成持仓列表
                    PositionQryResponse poset = new PositionQryResponse() { ExchangeType = e.ExchangeType, StockAccount = e.StockAccount, StockCode = e.StockCode, StockName = e.StockName, EnableAmount = amount };
                    hkPositions.Add(poset);
                });
                // Every checked row whose exchange type is not "F" takes this path, whatever its
                // sellable amount.
                List<PositionQryResponse> shsex = checkedPositions.Where(o => o.ExchangeType != "F").ToList();
                if (shsex.Count > 0)
                {
                    foreach (PositionQryResponse item in shsex)
                    {
                        // True means the rounded quantity is above the per-order maximum, so it is
                        // cut into chunks. Otherwise one entry with that quantity is added, even
                        // when it is zero, and HandleOrder then reports it as too small.
                        if (GetHKEntrustAmountMax(item, out int num))
                        {
                            //当前未拆分数量
                            int non_split_num = num;
                            // StockType "2" uses a minimum of 200 and a chunk size of 50000; all
                            // other types use 100 and 1000000. For example, 1250000 with minimum
                            // 100, step 100 and chunk 1000000 splits into 1000000 and 250000.
                            int min = item.StockType == "2" ? 200 : 100;//最小
                            int fix = item.StockType == "2" ? 50000 : 1000000;//个数
                            int unit = TradeHelper.GetAmountStep(item.StockType, item.ExchangeType, SecuUser.NodeType);
                            // 拆分list结合
                            List<int> day_stock_list = FixedAmountSplit(non_split_num, min, unit, fix);
                            // 生成持仓列表
                            for (int i = 0; i < day_stock_list.Count; i++)
                            { 
                                PositionQryResponse poset = new PositionQryResponse() { ExchangeType = item.ExchangeType, StockAccount = item.StockAccount, StockCode = item.StockCode, StockName = item.StockName, EnableAmount = day_stock_list[i] };
                                stockPositionInfos.Add(poset);
                            }
                        }
                        else
                        {
                            // 生成持仓列表
                            PositionQryResponse poset = new PositionQryResponse() { ExchangeType = item.ExchangeType, StockAccount = item.StockAccount, StockCode = item.StockCode, StockName = item.StockName, EnableAmount = num };
                            stockPositionInfos.Add(poset);
                        }
                    }
                }
                // Each checked non-"F" row adds at least one entry. So the prompt below only
                // appears when nothing is checked, or when every checked row is on exchange "F"
                // with no positive sellable amount.
                if (stockPositionInfos.Count + hkPositions.Count > 0)
                {
                    HandleOrder(stockPositionInfos, hkPositions);
                }
                else
                {
                    MessageBox.Info("您还没有勾选股票，请勾选后买入！", "提示");
                }
            }
            catch {}
        }
        /// <summary>
        /// 获取最大委托数量
        /// </summary>
        /// <param name="posit"></param>
        /// <param name="num">数量</param>
        /// <returns></returns>
        private bool GetHKEntrustAmountMax(PositionQryResponse posit, out int num)
        {
            // Used for both paths, but only the non-"F" path uses the return value.
            int step = TradeHelper.GetAmountStep(posit.StockType, posit.ExchangeType, SecuUser.NodeType);
            int max = TradeHelper.GetAmountMax(posit.StockType, posit.ExchangeType, "2", SecuUser.NodeType);
            // _buyWay 1 takes _percentage percent of the sellable amount; any other value divides
            // _buyPrice, as a money amount, by the last price. Both are truncated to an int and
            // rounded down to a multiple of step, which must be nonzero. For example, 1234 at 50%
            // with step 100 gives 617, then 600; 10000 at price 12.5 gives 800.
            if (_buyWay == 1)
            {
                num = ((int)(posit.EnableAmount * _percentage / 100) / step * step);
                // True only when num is strictly above max; a quantity equal to max still fits one
                // order.
                if (num > max) return true;
            }
            else
            {
                num = ((int)(_buyPrice / posit.LastPrice) / step * step);
                if (num > max) return true;
            }
            return false;
        }

        /// <summary>
        /// 拆单函数（-仓位拆分）
        /// </summary>
        /// <param name="total">总金额</param>
        /// <param name="min">最小</param>
        /// <param name="unit">最小单位</param>
        /// <param name="fixedAmount">固定额度</param>
        /// <returns></returns>
        public List<int> FixedAmountSplit(int total, int min, int unit, int fixedAmount)
        {
            var returnList = new List<int>();  //定义返回list
            // A chunk size below min is raised to min. Otherwise it is rounded down to a multiple
            // of unit, which must then be nonzero.
            if (fixedAmount < min) //固定额度小于最小，用最小额度
            { 
                fixedAmount = min;
            }
            else //取整
            {
                fixedAmount = (fixedAmount / unit) * unit;
            }
            //循环拆分
            while (total - fixedAmount >= min)
            {
                total = total - fixedAmount;
                returnList.Add(fixedAmount);
            }
            returnList.Add(total);
            return returnList;
        }
        /// <summary>
        /// 下单处理
        /// </summary>
        private async void HandleOrder(List<PositionQryResponse> stockInfos, List<PositionQryResponse> hkStockInfos)
        {
            // As an async void method, it returns to UpdataData at its first await, before the
            // batch is sent.
            List<EntrustRequest> requests = new List<EntrustRequest>();
            // Collects the codes of holdings too small to trade, joined with "、".
            string messageInfo = string.Empty;
            stockInfos.ForEach(e =>
            {
                QUABERIX.Common.Models.QuoteSnapshot snapshot;
                {
                    var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(e.ExchangeType);
                    snapshot = QuoteHelper.GetSnapshot(e.StockCode, marketCode);
                    // Inside the ForEach lambda, return skips only this holding; a missing quote
                    // snapshot drops it without any notice.
                    if (snapshot == null) return;
                }
                // Rows with a positive amount become sell requests ('2'). With the AheadFive
                // handicap the price is 1 and the property is FiveFastConvert; otherwise the price
                // comes from the snapshot for the configured handicap, with the Normal property.
                // Zero or negative amounts are only reported.
                if (e.EnableAmount > 0)
                {
                    //沪深卖出参数
                    requests.Add(new EntrustRequest(SecuUser)
                    {
                        //证券代码
                        ExchangeType = e.ExchangeType,
                        StockAccount = e.StockAccount,
                        EntrustBs = '2',
                        StockCode = e.StockCode,
                        StockName = e.StockName,
                        EntrustPrice = (_handicap == Handicap.AheadFive) ? 1 : QuoteHelper.GetHandicapPrice(snapshot, _handicap),
                        EntrustAmount = e.EnableAmount,
                        EntrustProp = (_handicap == Handicap.AheadFive) ? HKLimitsEntrustMode.FiveFastConvert.ToString() : HKLimitsEntrustMode.Normal.ToString()
                    });
                }
                else 
                {
                    if (messageInfo.IsEmpty())
                    {
                        messageInfo = e.StockCode;
                    }
                    else 
                    {
                        messageInfo += string.Format("、{0}", e.StockCode);
                    }
                }
            });
            foreach (PositionQryResponse e in hkStockInfos)
            {
                QUABERIX.Common.Models.QuoteSnapshot snapshot;
                {
                    var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(e.ExchangeType);
                    snapshot = QuoteHelper.GetSnapshot(e.StockCode, marketCode);
                    if (snapshot == null) continue;
                }
                // Each "F" holding is checked in turn, one await per holding. On an error the
                // holding is logged and skipped, and it does not appear in the notice.
                Reply<InputConfirmResponse> hkInfo =await CheckStockCode(e.ExchangeType, e.StockCode, HKLimitsEntrustMode.Normal.ToString());
                if (hkInfo.HasError)
                {
                    LogHelper.LogInfo(hkInfo.ErrorInfo,"查询港股信息");
                    continue;
                }
                // divide is the lot interval for selling and must be nonzero. The amount is split
                // into whole lots and an odd-lot remainder: 1250 with an interval of 500 gives a
                // Normal order of 1000 and a ChaseSell order of 250, both at the snapshot's last
                // price.
                int divide = CompanyService.Instance.GetCompany(SecuUser).GetHKEntrustAmountInterval(hkInfo.Response, '2');//获取步长
                int am = e.EnableAmount % divide;//余数
                int am1 = e.EnableAmount - am;//相减
                // Reported only when both parts are zero, for example an amount of 0.
                if (am1 <= 0 && am <= 0)
                {
                    if (messageInfo.IsEmpty())
                    {
                        messageInfo = e.StockCode;
                    }
                    else
                    {
                        messageInfo += string.Format("、{0}", e.StockCode);
                    }
                }
                if (am1 > 0)
                { 
                    requests.Add(new EntrustRequest(SecuUser)
                    {
                        //证券代码
                        ExchangeType = e.ExchangeType,
                        StockCode = e.StockCode,
                        EntrustPrice = (double)snapshot.LastPrice,
                        EntrustAmount = am1,
                        EntrustBs = '2',
                        EntrustProp = HKLimitsEntrustMode.Normal.ToString(),
                        MaxPriceLevels = 0,
                        PtEntrustSrc = TradeMenuId
                    });
                }
                if (am > 0) 
                {
                    requests.Add(new EntrustRequest(SecuUser)
                    {
                        //证券代码
                        ExchangeType = e.ExchangeType,
                        StockCode = e.StockCode,
                        EntrustPrice = (double)snapshot.LastPrice,
                        EntrustAmount = am,
                        EntrustBs = '2',
                        EntrustProp = HKLimitsEntrustMode.ChaseSell.ToString(),
                        MaxPriceLevels = 0,
                        PtEntrustSrc = TradeMenuId
                    });
                }
            }
            // The small-holding notice is shown before the batch is sent, whether or not any
            // requests remain.
            if (!messageInfo.IsEmpty())
            {
                MessageBox.Info($"{messageInfo} 持仓数量小于该股票最小交易数量，不进行交易。", "提示");
            }
            if (requests.Count > 0)
            {
                // All requests from both paths go in one batch call; the success box reports
                // SuccessNum from the response.
                var result = await SecuUser.BatchEntrust(requests);
                if (result.HasError)
                {
                    MessageBox.Error(result.ErrorInfo);
                }
                else
                {
                    MessageBox.Success($"成功{result.Response.SuccessNum}笔委托");
                }
            }
        }
        /// <summary>
        /// 港股代码校验
        /// </summary>
        /// <param name="exchangeType"></param>
        /// <param name="stockCode"></param>
        /// <param name="entrustProp"></param>
        /// <returns></returns>
        protected async Task<Reply<InputConfirmResponse>> CheckStockCode(string exchangeType,string stockCode, string entrustProp)
        {
            // Delegates to the company implementation that CompanyService selects for SecuUser.
            return await CompanyService.Instance.GetCompany(SecuUser).GetHKStockInfo(stockCode, exchangeType, entrustProp);
        }

        #region 系统变量读取/保存
        /// <summary>
        ///参数修改
        /// </summary>
        private void LoadParams()
        {
            // Overwrites all four order settings from SettingService on each call, so each
            // clear-position run uses the values saved at that moment.
            this._handicap = SettingService.Read<Handicap>(SettingConstants.HandicapYourPrice);//委托方向/价格
            this._percentage = SettingService.Read<double>(SettingConstants.HandicapPercentage);//比例
            this._buyPrice = SettingService.Read<double>(SettingConstants.HandicapBuyPrice);//买入金额
            this._buyWay = SettingService.Read<int>(SettingConstants.RSIStockBuyWay);//买入方式
        }
        #endregion

        #region 非界面触发自选股事件
        /// <summary>
        /// 占用刷新开关
        /// </summary>
        private bool TryBeginRefresh()
        {
            // The check and the claim happen together under the lock, so two callers cannot both
            // get true; callers release the flag by assigning true.
            lock (_refreshLock)
            {
                if (!_isRefresh)
                {
                    return false;
                }
                _isRefresh = false;
                return true;
            }
        }
        /// <summary>
        /// 刷新持仓信息
        /// </summary>
        private async void QueryPositiondata()
        {
            // A quiet version of Refresh: a failed query leaves the list unchanged and shows
            // nothing. It serves timer ticks and InitDataMessage.
            if (TryBeginRefresh())
            {
                var position = await SecuUser.TradeData.QueryPositionInfo();
                if (!position.HasError)
                {
                    Updata();
                }
                _isRefresh = true;
            }
        }
        /// <summary>
        /// 快捷键处理
        /// </summary>
        /// <param name="shortcutStr"></param>
        private void HandleEvent(string shortcutStr)
        {
            // Matches the shortcut branch of HandleShortcut for shortcuts that arrive as published
            // messages.
            if (shortcutStr == Constants.RefreshPositionShortcutKey)
            {
                RowLeftButtonClick(PositionInfo);
            }
        }
        #endregion
        /// <summary>
        /// 合并持仓数据
        /// </summary>
        private void Updata()
        {
            // Filter comes from the base class and is passed to the trade module to choose the
            // returned positions.
            var dataList = SecuUser.TradeData.GetPositionInfos(Filter);
            var posReaded = new HashSet<PositionDictionaryKey>();

            // Matches the selection by stock code, exchange type and stock account.
            OldSelectPositionInfo = PositionInfo;
            if (OldSelectPositionInfo != null)
                OldSelectPositionInfo = dataList.FirstOrDefault(a => a.StockCode == OldSelectPositionInfo.StockCode && a.ExchangeType == OldSelectPositionInfo.ExchangeType && a.StockAccount == OldSelectPositionInfo.StockAccount);
            // Keys of checked rows in the old list are built from fund account, stock code,
            // exchange type and stock account.
            foreach (var item in PositionInfos)
            {
                if (item.IsChecked)
                {
                    posReaded.Add(new PositionDictionaryKey(item.FundAccount, item.StockCode, item.ExchangeType, item.StockAccount));
                }
            }
            foreach (var item in dataList)
            {
                // HashSet.Add returns false when the key is already present, and that marks the
                // new row checked, which carries checks across refreshes.
                if (!posReaded.Add(new PositionDictionaryKey(item.FundAccount, item.StockCode, item.ExchangeType, item.StockAccount)))
                {
                    item.IsChecked = true;
                }
            }

            // The new list replaces the old one; PositionInfo itself is not reassigned here.
            PositionInfos = dataList;
        }
    }
}
