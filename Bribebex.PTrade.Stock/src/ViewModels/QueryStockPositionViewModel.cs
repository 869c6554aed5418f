/*
 * Shows the user's stock positions in a grid, keeps each row's change percentage current from
 * quote pushes, and sells the checked rows in one batch. OnOpened sets everything up in a fixed
 * order: it subscribes to messages and the quote feed, loads the previous trading day's delivery
 * records, refreshes, starts a background consumer for queued snapshots, and starts the requery
 * timer. RefreshPosition rebuilds PositionInfos from the trade-data cache. It carries the checked
 * state and the selection across reloads and rebuilds the code-keyed lookup that the snapshot
 * consumer writes into. A clear runs UnifiedBuySell, then ClearPosition, then BatchEntrust:
 * settings choose percent or money-amount mode, a quantity is worked out and split for each row,
 * and a single batch entrust request is sent.
 */
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Views;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// Exported as IPlugin under two contract names. NonShared gives every request its own
    /// instance, so each one keeps its own subscriptions, queue and position list.
    /// </summary>
    [Export("QueryStockPositionViewModel", typeof(IPlugin))]
    // The income-certificate screen's position tab (IncomeEntrustViewModel, 可取金额).
    [Export("IncomePositionPlugin", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryStockPositionViewModel : QueryPlugin, IQueryPositionPlugin
    {
        /// <summary>
        /// The same key is matched in HandleShortcut and in HandleShortcutKey. Both paths act on
        /// the currently selected PositionInfo.
        /// </summary>
        private const string DoubleClickShortcutKey = "RowDoubleClick";

        /// <summary>
        /// The handicap, settingType, ARef and amountRef fields cache the unified buy/sell
        /// settings. UnifiedBuySellSetting fills them, and CheckCleanPositionResponse and
        /// BatchEntrust read them, so they must be reloaded before each clear. settingType 1 means
        /// ARef is a percentage of the enable amount; any other value means amountRef is divided by
        /// the last price.
        /// </summary>
        private Handicap handicap;
        private int settingType;
        private double ARef;
        private double amountRef;
        /// <summary>
        /// Unbounded queue. QuoteAdapter_OnPublished adds to it on the publishing thread, and the
        /// task started in HandleQuoteSnapshotCocurrent drains it.
        /// </summary>
        private BlockingCollection<QuoteSnapshot> quoteSnapshotsTimer = new BlockingCollection<QuoteSnapshot>();
        /// <summary>
        /// Maps a stock code to the row object now in PositionInfos, so a pushed snapshot updates
        /// the bound row itself. Only the code is the key and TryAdd keeps the first row, so when
        /// two rows share a code (other account or exchange), only the first is updated by pushes.
        /// </summary>
        private ConcurrentDictionary<string, PositionQryResponse> quoteSnapshotDictionary = new ConcurrentDictionary<string, PositionQryResponse>();
        /// <summary>
        /// Fixed in the constructor. It gates loading the T-1 delivery records and computing
        /// TodayIncome.
        /// </summary>
        private bool isCheckSwitch;
        /// <summary>
        /// Previous-trading-day delivery records, keyed by fund account, code, exchange and stock
        /// account. LoadHisDataStockPositionDicAsync replaces the whole dictionary on each load.
        /// </summary>
        private ConcurrentDictionary<PositionDictionaryKey, HisDataStockQryResponse> VALNORAHisDataStockPositionQryResponseDictionary = new ConcurrentDictionary<PositionDictionaryKey, HisDataStockQryResponse>();
        /// <summary>
        /// False for the whole run of OnClearPosition.
        /// </summary>
        public bool IsClearIdle { get { return GetValue(() => IsClearIdle); } set { SetValue(() => IsClearIdle, value); } }
        public ObservableCollection<PositionQryResponse> PositionInfos { get { return GetValue(() => PositionInfos); } set { SetValue(() => PositionInfos, value); } }
        public PositionQryResponse PositionInfo { get { return GetValue(() => PositionInfo); } set { SetValue(() => PositionInfo, value); } }
        public string ClearButtonLocation { get { return GetValue(() => ClearButtonLocation); } set { SetValue(() => ClearButtonLocation, value); } }
        /// <summary>
        /// Set by RefreshPosition to the row in the new list that matches the previous selection by
        /// code, exchange type and stock account, or null if none matches.
        /// </summary>
        public PositionQryResponse OldSelectPositionInfo { get { return GetValue(() => OldSelectPositionInfo); } set { SetValue(() => OldSelectPositionInfo, value); } }

        public QueryStockPositionViewModel()
        {
            ClearButtonLocation = SettingService.Read<string>("股票清仓界面位置");
            PositionInfos = new ObservableCollection<PositionQryResponse>();
            IsClearIdle = true;
            IsVALNORAClient = SettingService.Read<bool>("VALNORAFlag");
            // Reads SecuUser.NodeType once. Setting IsVALNORAClient later does not change
            // isCheckSwitch for this instance.
            this.isCheckSwitch = IsVALNORAClient && (this.SecuUser.NodeType == NodeType.Branch2 || this.SecuUser.NodeType == NodeType.Branch3);
        }

        /// <summary>
        /// The order matters. Subscribing first lets snapshots queue up before anything reads them.
        /// The delivery dictionary is loaded before the first refresh so GetTodayIncome can find
        /// T-1 records. The consumer starts after the lookup exists, and snapshots queued earlier
        /// are processed then.
        /// </summary>
        public override async void OnOpened()
        {
            SubscribeTask();
            await LoadHisDataStockPositionDicAsync();
            await OnRefresh();
            HandleQuoteSnapshotCocurrent();
            StartReQueryTimer();
        }

        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // Handled here; any other key falls through to the base handling.
            if (shortcut.Key == DoubleClickShortcutKey)
            {
                await OnRowDoubleClick(PositionInfo);
                return true;
            }

            return await base.HandleShortcut(shortcut);
        }

        /// <summary> 订阅任务 </summary>
        private void SubscribeTask()
        {
            // Only messages whose GroupId matches this view are handled.
            SubscribeMessage<ShortcutsMessage>(HandleShortcutMessage, a => a.GroupId == GroupId);
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
            SubscribeMessage<InitDataMessage>(OnInitDataMessage, null, ThreadOption.UIThread);
            // Timing updates are filtered to this user's fund account and handled on the UI
            // thread, so RefreshPosition runs there on this path.
            SubscribeMessage<TimingUpdateMessage>(OnTimingUpdateMessage, a=> a.FundAccount == SecuUser.FundAccount, ThreadOption.UIThread);
        }

        private void HandleShortcutMessage(ShortcutsMessage message)
        {
            HandleShortcutKey(message.ShortcutKey);
        }

        private async void HandleShortcutKey(string shortcut)
        {
            if (shortcut == DoubleClickShortcutKey)
            {
                await OnRowDoubleClick(PositionInfo);
            }
        }

        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            // Only enqueues. The row lookup and ChangePct are touched only by the consumer loop.
            quoteSnapshotsTimer.Add(snapshot);
        }

        private async void OnInitDataMessage(InitDataMessage message)
        {
            await OnHandleInit();
        }

        private void OnTimingUpdateMessage(TimingUpdateMessage message)
        {
            RefreshPosition();
        }

        /// <summary> 行双击命令 </summary>
        public AsyncCommand<PositionQryResponse> RowDoubleClickCommand
        {
            // A new command object is built on every get.
            get { return new AsyncCommand<PositionQryResponse>(OnRowDoubleClick); }
        }

        /// <summary> 清仓命令 </summary>
        public ICommand ClearPositionCommand
        {
            get { return new AsyncCommand(OnClearPosition); }
        }

        private async Task OnClearPosition()
        {
            // ClearPosition calls BatchEntrust without awaiting it, so IsClearIdle is true again
            // before the batch reply arrives.
            IsClearIdle = false;

            await UnifiedBuySell();

            IsClearIdle = true;
        }

        private async Task OnRowDoubleClick(PositionQryResponse positionInfo)
        {
            // Does nothing without a row, or when the run mode is lite or has no quotes.
            if (positionInfo != null && !Global.RunMode.IsLiteOrNoQuote())
            {
                var marketcode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(positionInfo.ExchangeType);
                var quote = await QuoteHelper.GetSnapshotAsync(positionInfo.StockCode, marketcode);
                // A failed snapshot fetch stops here, before any message is published.
                if (quote == null)
                {
                    MessageBox.Error("获取["+positionInfo.StockCode+"]行情失败！", "错误");
                    return;
                }

                QuoteCodeMessage message = new QuoteCodeMessage
                {
                    QuoteCode = new QuoteCode(quote.ProdCode, quote.MarketCode)
                };
                // The GroupId is set so that only views in the same group follow the code change.
                message.GroupId = GroupId;
                EventAggregator.GetEvent<PubSubEvent<QuoteCodeMessage>>().Publish(message);

                // When this setting is true, the double-click message asks for a sell; otherwise
                // it asks for a buy.
                var sopList = SettingService.Read<bool>("是否开启双击买入");

                var posDoublePbEvent = this.EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>();
                posDoublePbEvent.Publish(new PositionDoubleClickMessage
                {
                    QuoteCode = new QuoteCode(quote.ProdCode, quote.MarketCode),
                    EntrustBS = sopList ? Constant.DICT_ENTRUST_SELL : Constant.DICT_ENTRUST_BUY,
                    GroupId = GroupId,
                    StockAccount = positionInfo.StockAccount,
                });
            }
        }

        /// <summary>统一买卖设置</summary>
        private void UnifiedBuySellSetting()
        {
            // All four settings are read fresh on each call, so edits made in the settings dialog
            // take effect on the next pass.
            handicap = SettingService.Read<Handicap>("常用统一买入卖出价格");

            ARef = SettingService.Read<double>("A股百分比卖出数量");

            amountRef = SettingService.Read<double>("A股统一卖出数量");

            settingType = SettingService.Read<int>("统一类型");
        }

        /// <summary> 全选指令 </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                // The callback sets IsChecked on the rows present now. Rows loaded later keep
                // their checked state only through RefreshPosition's key carry-over.
                SetValue(() => IsSelectedAll, value, () =>
                {
                    foreach (var positionInfo in PositionInfos)
                    {
                        positionInfo.IsChecked = value;
                    }
                });
            }
        }

        public bool IsVALNORAClient
        {
            get { return GetValue(() => IsVALNORAClient); }
            set { SetValue(() => IsVALNORAClient, value); }
        }

        private async Task UnifiedBuySell()
        {
            // A zero ARef (percent mode) or zero amountRef (amount mode) counts as unconfigured.
            // The user is then offered the settings dialog instead of a confirmation. When a
            // confirmation is declined, the same dialog is offered. After the dialog closes, the
            // method calls itself, re-reading the settings. The flow ends on a confirmed sell or
            // on a No to the settings prompt.
            UnifiedBuySellSetting();

            if (settingType == 1)
            {
                if (ARef == 0)
                {
                    if (MessageBoxResult.Yes != MessageBox.Confirm("如需修改配置信息，请前往【A股统一买卖设置】位置进行修改。", "提示")) return;
                    var screen = IoC.Get<IScreen>(Constant.PLUGIN_SYSTEM_SETTING);
                    // Published before ShowDialog so the settings screen opens on that menu entry.
                    var selectMessage = new SettingMenuSelectMessage() { IsParentMenu = false, SelectMeunName = "A股统一买卖设置" };
                    EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(selectMessage);
                    WindowManager.ShowDialog(screen);
                    await UnifiedBuySell();
                }
                else
                {
                    // The handicap's description and the percentage fill the prompt, e.g. ARef 50
                    // shows as 50%.
                    string message = string.Format("确定以{0}股数的{1}%挂单批量卖出股票吗？", QUABERIX.Core.Ex.EnumToDesc(handicap), ARef);
                    if (MessageBoxResult.Yes == MessageBox.Confirm(message, "提示"))
                    {
                        // ClearPosition re-reads the settings itself, so it uses the same values
                        // that were just confirmed.
                        ClearPosition();
                    }
                    else
                    {
                        if (MessageBoxResult.Yes != MessageBox.Confirm("如需修改配置信息，请前往【A股统一买卖设置】位置进行修改。", "提示")) return;
                        var screen = IoC.Get<IScreen>(Constant.PLUGIN_SYSTEM_SETTING);
                        var selectMessage = new SettingMenuSelectMessage() { IsParentMenu = false, SelectMeunName = "A股统一买卖设置" };
                        EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(selectMessage);
                        WindowManager.ShowDialog(screen);
                        await UnifiedBuySell();
                    }
                }
            }
            else
            {
                if (amountRef == 0)
                {
                    {
                        if (MessageBoxResult.Yes != MessageBox.Confirm("如需修改配置信息，请前往【A股统一买卖设置】位置进行修改。", "提示")) return;
                        var screen = IoC.Get<IScreen>(Constant.PLUGIN_SYSTEM_SETTING);
                        var selectMessage = new SettingMenuSelectMessage() { IsParentMenu = false, SelectMeunName = "A股统一买卖设置" };
                        EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(selectMessage);
                        WindowManager.ShowDialog(screen);
                        await UnifiedBuySell();
                    }
                }
                else
                {
                    string message = string.Format("确定以{0}股数{1}批量卖出股票吗？", QUABERIX.Core.Ex.EnumToDesc(handicap), amountRef);
                    if (MessageBoxResult.Yes == MessageBox.Confirm(message, "提示"))
                    {
                        ClearPosition();
                    }
                    else
                    {
                        if (MessageBoxResult.Yes != MessageBox.Confirm("如需修改配置信息，请前往【A股统一买卖设置】位置进行修改。", "提示")) return;
                        var screen = IoC.Get<IScreen>(Constant.PLUGIN_SYSTEM_SETTING);
                        var selectMessage = new SettingMenuSelectMessage() { IsParentMenu = false, SelectMeunName = "A股统一买卖设置" };
                        EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(selectMessage);
                        WindowManager.ShowDialog(screen);
                        await UnifiedBuySell();
                    }
                }
            }
        }

        /// <summary> 计算清仓数量，返回是否超过单笔最大数量 </summary>
        private bool CheckCleanPositionResponse(PositionQryResponse positionInfo, out int cleanAmount)
        {
            // The step is the order lot for this stock type, exchange and node, and the quantity
            // is rounded down to a multiple of it.
            var amountStep = TradeHelper.GetAmountStep(positionInfo.StockType, positionInfo.ExchangeType, SecuUser.NodeType);

            var amountMax = TradeHelper.GetAmountMax(positionInfo.StockType, positionInfo.ExchangeType, Msg.SellGoSell, SecuUser.NodeType);

            if (settingType == 1)
            {
                // Percent mode example: EnableAmount 1234, ARef 50, step 100 gives 617, then
                // 617/100*100 = 600.
                cleanAmount = (int)(positionInfo.EnableAmount * ARef / 100d) / amountStep * amountStep;
                // The return value only says whether the order must be split. cleanAmount is the full
                // quantity either way.
                if (cleanAmount > amountMax) return true;
                return false;
            }
            else
            {
                // Amount mode example: amountRef 10000, LastPrice 12.5, step 100 gives 800,
                // already a multiple of 100, so 800.
                cleanAmount = (int)(amountRef / positionInfo.LastPrice) / amountStep * amountStep;
                if (cleanAmount > amountMax) return true;
                return false;
            }
        }

        /// <summary>
        /// 按固定数量拆分，产生队列
        /// </summary>
        public List<int> FixedAmountSplit(int total, int min, int unit, int fixedAmount)
        {
            List<int> parts = new List<int>();
            // fixedAmount is raised to min when below it; otherwise it is rounded down to a
            // multiple of unit.
            if (fixedAmount < min)
                fixedAmount = min;
            else
                fixedAmount = (fixedAmount / unit) * unit;

            // A chunk is taken only while at least min would remain. Every part except the last
            // equals fixedAmount. Example: total 250000, min 100, unit 100, fixedAmount 100000
            // gives 100000, 100000, 50000. Total 200000 gives 100000, 100000.
            while (total - fixedAmount >= min)
            {
                total -= fixedAmount;
                parts.Add(fixedAmount);
            }

            // The remainder is always appended, even when total started below min.
            parts.Add(total);

            return parts;
        }

        /// <summary> 确定清仓 </summary>
        private void ClearPosition()
        {
            if (PositionInfos == null)
            {
                return;
            }

            // Settings are read again so the quantities match what the user just confirmed.
            UnifiedBuySellSetting();
            var stockInfos = PositionInfos.Where(e => e.IsChecked).ToList();
            List<PositionQryResponse> ret = new List<PositionQryResponse>();
            List<PositionQryResponse> hkPositions = new List<PositionQryResponse>();
            // HK and BJ rows with a positive enable amount become one copy each, holding the full
            // cleanAmount. The over-limit result is ignored here; BatchEntrust later splits these
            // copies by board lot.
            stockInfos.Where(o => (o.ExchangeType == ExchangeType.HKEx || o.ExchangeType == ExchangeType.BJ) && o.EnableAmount > 0).ToList().ForEach(e =>
            {
                CheckCleanPositionResponse(e, out int cleanAmount);

                PositionQryResponse info = new PositionQryResponse();
                info.ExchangeType = e.ExchangeType;
                info.StockAccount = e.StockAccount;
                info.StockCode = e.StockCode;
                info.StockName = e.StockName;
                info.EnableAmount = cleanAmount;
                hkPositions.Add(info);

            });

            //处理A股
            var notHKStockInfos = stockInfos.Where(o => o.ExchangeType != ExchangeType.HKEx && o.ExchangeType != ExchangeType.BJ).ToList();
            if (notHKStockInfos.Count > 0)
            {
                foreach (var stock in notHKStockInfos)
                {
                    var isLarge = CheckCleanPositionResponse(stock, out int cleanAmount);
                    if (isLarge)
                    {
                        // Rows whose StockType equals EnumStockType.Shgp's description use a
                        // minimum part of 200 and chunks of 50000; others use 100 and 1000000. The
                        // lot step rounds the chunk size.
                        int unit = stock.StockType == EnumStockType.Shgp.GetDesc() ? 200 : 100;
                        int fixedAmount = stock.StockType == EnumStockType.Shgp.GetDesc() ? 50000 : 1000000;
                        int amountUnit = TradeHelper.GetAmountStep(stock.StockType, stock.ExchangeType, SecuUser.NodeType);

                        List<int> intervalAmounts = FixedAmountSplit(cleanAmount, unit, amountUnit, fixedAmount);

                        for (int i = 0; i < intervalAmounts.Count; i++)
                        {
                            // Each split part becomes its own copy, so one stock can produce
                            // several sell requests.
                            PositionQryResponse info = new PositionQryResponse();
                            info.ExchangeType = stock.ExchangeType;
                            info.StockAccount = stock.StockAccount;
                            info.StockCode = stock.StockCode;
                            info.StockName = stock.StockName;
                            info.EnableAmount = intervalAmounts[i];
                            ret.Add(info);
                        }
                    }
                    else
                    {
                        PositionQryResponse info = new PositionQryResponse();
                        info.ExchangeType = stock.ExchangeType;
                        info.StockAccount = stock.StockAccount;
                        info.StockCode = stock.StockCode;
                        info.StockName = stock.StockName;
                        info.EnableAmount = cleanAmount;
                        ret.Add(info);
                    }
                }
            }

            // A nonempty list is required; otherwise nothing is sent and the user is told the
            // quantities match no trading unit.
            if (ret.Count + hkPositions.Count > 0)
            {
                BatchEntrust(ret, hkPositions);
            }
            else
            {
                MessageBox.Info("所有数量与买卖单位不匹配！", "系统提示");
            }
        }

        /// <summary> 二次封装批量下单功能，返回报单成功后提示信息 </summary>
        private async void BatchEntrust(List<PositionQryResponse> stockInfos, List<PositionQryResponse> hkStockInfos)
        {
            // Rows whose snapshot cannot be fetched are skipped with no message. Codes skipped for
            // a zero quantity are gathered in messageInfo, joined with "、".
            var requests = new List<EntrustRequest>();
            var messageInfo = string.Empty;
            stockInfos.ForEach(e =>
            {
                var snapshot = QuoteHelper.GetSnapshot(e.StockCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(e.ExchangeType));
                if (snapshot != null)
                {
                    if (e.EnableAmount > 0)
                    {
                        requests.Add(new EntrustRequest(SecuUser)
                        {
                            ExchangeType = e.ExchangeType,
                            StockAccount = e.StockAccount,
                            EntrustBs = Constant.DICT_ENTRUST_SELL,
                            StockCode = e.StockCode,
                            StockName = e.StockName,
                            EntrustPrice = handicap == Handicap.ABidPrice1 ? 1 : QuoteHelper.GetHandicapPrice(snapshot ,handicap),
                            EntrustAmount = e.EnableAmount,
                            EntrustProp = handicap == Handicap.ABidPrice1 ? Constant.DICT_ENTRUST_PROP_0 : Msg.SellGoSell,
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
                }
            });
            // HK and BJ rows are checked one at a time with awaited calls. A failed check is
            // logged and the row skipped.
            for (int i = 0; i < hkStockInfos.Count; i++)
            {
                var info = hkStockInfos[i];
                var quote = QuoteHelper.GetSnapshot(info.StockCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(info.ExchangeType));
                if (quote != null)
                {
                    var response = await CheckStockCode(info.ExchangeType, info.StockCode, Constant.DICT_ENTRUST_PROP_0);
                    if (response.HasError)
                    {
                        Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo(response.ErrorInfo, "批量下单检查股票代码");
                        continue;
                    }

                    // The sell lot size comes from the company service. The amount is split into
                    // whole lots (prop 0) and an odd remainder (Msg.SellGoSell), both priced at
                    // the last price. Example: 2350 with a lot of 500 gives count 2000 and remain
                    // 350, so two requests.
                    var sellCount = CompanyService.Instance.GetCompany(SecuUser).GetHKEntrustAmountInterval(response.Response, Constant.DICT_ENTRUST_SELL);
                    var remain = info.EnableAmount % sellCount;
                    var count = info.EnableAmount - remain;
                    // Both parts are zero only when the rounded quantity was zero; that code is
                    // then reported as skipped.
                    if (count <= 0 && remain <= 0)
                    {
                        if (messageInfo.IsEmpty())
                        {
                            messageInfo = info.StockCode;
                        }
                        else
                        {
                            messageInfo += string.Format("、{0}", info.StockCode);
                        }
                    }

                    if (count > 0)
                    {
                        requests.Add(new EntrustRequest(SecuUser)
                        {
                            ExchangeType = info.ExchangeType,
                            StockCode = info.StockCode,
                            EntrustPrice = (double)quote.LastPrice,
                            EntrustAmount = count,
                            EntrustBs = Constant.DICT_ENTRUST_SELL,
                            EntrustProp = Constant.DICT_ENTRUST_PROP_0,
                            MaxPriceLevels = 0,
                            PtEntrustSrc = this.TradeMenuId
                        });
                    }

                    if (remain > 0)
                    {
                        requests.Add(new EntrustRequest(SecuUser)
                        {
                            ExchangeType = info.ExchangeType,
                            StockCode = info.StockCode,
                            EntrustPrice = (double)quote.LastPrice,
                            EntrustAmount = remain,
                            EntrustBs = Constant.DICT_ENTRUST_SELL,
                            EntrustProp = Msg.SellGoSell,
                            MaxPriceLevels = 0,
                            PtEntrustSrc = this.TradeMenuId
                        });
                    }
                }
            }

            // One summary message covers every skipped code, shown before the batch is sent.
            if (!messageInfo.IsEmpty())
            {
                MessageBox.Info($"{messageInfo}不符合其股票交易买卖单位，无法完成报单，已跳过处理。", "系统提示");
            }

            if (requests.Count > 0)
            {
                // All requests go out in a single batch call. Success reports the SuccessNum from
                // the response, not the number of requests built.
                var response = await SecuUser.BatchEntrust(requests);
                if (response.HasError)
                {
                    MessageBox.Error(response.ErrorInfo, "错误");
                }
                else
                {
                    MessageBox.Success(string.Format("报单成功{0}只", response.Response.SuccessNum), "提示");
                }
            }
        }

        protected async Task<Reply<InputConfirmResponse>> CheckStockCode(string exchangeType, string stockCode, string entrustProp)
        {
            // The entrustProp argument is passed through to the company service lookup.
            return await CompanyService.Instance.GetCompany(SecuUser).GetHKStockInfo(stockCode, exchangeType, entrustProp);
        }

        /// <summary> 刷新 </summary>
        protected override async Task Refresh()
        {
            // The query fills SecuUser.TradeData's cache, and RefreshPosition then reads the
            // filtered rows from that cache.
            var reply = await SecuUser.TradeData.QueryPositionInfo();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "错误");
            }
            else
            {
                RefreshPosition();
            }
        }

        /// <summary> 重新查询 </summary>
        protected override void ReQuery()
        {
            // Runs on a pool thread, so RefreshPosition and the PositionInfos assignment happen
            // off the UI thread on this path. IsIdle stays false only for the duration of the
            // query.
            Task.Run(async () =>
            {
                IsIdle = false;
                var reply = await SecuUser.TradeData.QueryPositionInfo();
                if (reply.HasError)
                {
                    LogHelper.LogError(string.Format("重新查询持仓失败：{0}", reply.ErrorInfo), null);
                }
                else
                {
                    RefreshPosition();
                }
                IsIdle = true;
            });
        }

        /// <summary> 初始化 </summary>
        protected override async Task HandleInit()
        {
            var reply = await SecuUser.TradeData.QueryPositionInfo();
            if (reply.HasError)
            {
                // On failure both the list and the code lookup are emptied, so the consumer
                // updates nothing until the next successful refresh.
                PositionInfos = new ObservableCollection<PositionQryResponse>();
                quoteSnapshotDictionary = new ConcurrentDictionary<string, PositionQryResponse>();
            }
            else
            {
                // Delivery records are reloaded before the refresh so TodayIncome uses the current
                // T-1 data.
                await LoadHisDataStockPositionDicAsync();
                RefreshPosition();
            }
        }

        /// <summary> 刷新持仓状态 </summary>
        private void RefreshPosition()
        {
            var temp = SecuUser.TradeData.GetPositionInfos(this.Filter);
            var positionKeyHash = new HashSet<PositionDictionaryKey>();
            // With IsGoToLatest set, the old selection is dropped and the first new row is
            // selected at the end.
            if (this.IsGoToLatest)
            {
                this.PositionInfo = null;
            }
            this.OldSelectPositionInfo = this.PositionInfo;
            if (this.OldSelectPositionInfo != null)
            {
                this.OldSelectPositionInfo = temp.FirstOrDefault(i => i.StockCode == this.OldSelectPositionInfo.StockCode && i.ExchangeType == this.OldSelectPositionInfo.ExchangeType && i.StockAccount == this.OldSelectPositionInfo.StockAccount);
            }
            // Keys of the rows checked before the reload are collected first.
            foreach (var item in this.PositionInfos)
            {
                if (item.IsChecked)
                {
                    positionKeyHash.Add(new PositionDictionaryKey(item.FundAccount, item.StockCode, item.ExchangeType, item.StockAccount));
                }
            }
            var quoteCodeList = new List<QuoteCode>();
            foreach (var item in temp)
            {
                // HashSet.Add returns false when the key is already present, so a new row whose
                // key was checked before is checked again. A second row repeating a key within the
                // new list is checked too.
                if (!positionKeyHash.Add(new PositionDictionaryKey(item.FundAccount, item.StockCode, item.ExchangeType, item.StockAccount)))
                {
                    item.IsChecked = true;
                }

                QuoteCode quoteCode = new QuoteCode() { ProdCode = item.StockCode, MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType) };
                quoteCodeList.Add(quoteCode);
            }
            var snapShotDictionary = new Dictionary<string, QuoteSnapshot>();
            // Subscribing and fetching snapshots are skipped in lite or no-quote modes; ChangePct
            // then keeps whatever the cache row holds.
            if (Global.RunMode != RunMode.Lite && !Global.RunMode.IsLiteOrNoQuote())
            {
                QuaberixContext.QuoteAdapter.Subscribe(quoteCodeList, this, SubscribeType.Snapshot);
                QuoteHelper.GetSnapshotList(quoteCodeList, (snapShotList) =>
                {
                    foreach (var item in snapShotList)
                    {
                        // Keyed by product code only; the first snapshot for a code is kept.
                        if (!snapShotDictionary.ContainsKey(item.ProdCode))
                        {
                            snapShotDictionary.Add(item.ProdCode, item);
                        }
                    }
                });
            }
            foreach (var item in temp)
            {
                if (snapShotDictionary.TryGetValue(item.StockCode, out var snapShot))
                {
                    item.ChangePct = snapShot.ChangePct.CastTo(0d);
                }
                // TodayIncome is set only when isCheckSwitch is on; otherwise rows keep their own
                // value.
                if (isCheckSwitch)
                {
                    item.TodayIncome = GetTodayIncome(item);
                }
            }
            // The collection is replaced as a whole. The lookup is then rebuilt so pushes reach
            // the new row objects rather than the discarded ones.
            this.PositionInfos = temp;
            if (this.IsGoToLatest)
            {
                this.PositionInfo = this.PositionInfos.FirstOrDefault();
            }
            quoteSnapshotDictionary = new ConcurrentDictionary<string, PositionQryResponse>();
            foreach (var item in PositionInfos)
            {
                quoteSnapshotDictionary.TryAdd(item.StockCode, item);
            }
        }

        protected void HandleQuoteSnapshotCocurrent()
        {
            // A long-running loop that blocks until the queue yields a snapshot. It writes
            // ChangePct on the row from this background thread, and codes missing from the lookup
            // are ignored.
            Task.Factory.StartNew(() =>
            {
                foreach (var quoteSnapshot in quoteSnapshotsTimer.GetConsumingEnumerable())
                {
                    if (quoteSnapshotDictionary.TryGetValue(quoteSnapshot.ProdCode, out var positionInfo))
                    {
                        positionInfo.ChangePct = quoteSnapshot.ChangePct.CastTo(0d);
                    }
                }
            });
        }

        /// <summary> 根据T-1日交割单计算当日盈亏 </summary>
        private string GetTodayIncome(PositionQryResponse item)
        {
            // "--" is returned when no T-1 record exists for the row's key.
            string income = "--";
            PositionDictionaryKey key = new PositionDictionaryKey(item.FundAccount, item.StockCode, item.ExchangeType, item.StockAccount);
            if (VALNORAHisDataStockPositionQryResponseDictionary.TryGetValue(key, out var hisData))
            {
                // The income is today's market value minus the T-1 market value, minus today's
                // real buy balance, plus the real sell balance. Example: 11000 - 10000 - 500 + 200
                // = 700, formatted with Msg.Format.
                income = (item.MarketValue - hisData.MarketValue - item.RealBuyBalance + item.RealSellBalance).ToString(Msg.Format);
            }
            return income;
        }

        /// <summary> 查询当前持仓股票交割单信息数据字典，以便计算当日买卖股票 </summary>
        async Task<ConcurrentDictionary<PositionDictionaryKey, HisDataStockQryResponse>> LoadHisDataStockPositionDicAsync()
        {
            // The dictionary is replaced first, so it stays empty when the switch is off, no
            // previous date is found, or the query fails or returns nothing. Each failure is only
            // logged.
            VALNORAHisDataStockPositionQryResponseDictionary = new ConcurrentDictionary<PositionDictionaryKey, HisDataStockQryResponse>();

            if (isCheckSwitch)
            {
                var prevDate = GetPrevDate();
                if (prevDate == 0)
                {
                    LogHelper.LogError("交易日列表中没有找到当前交易日", null);
                }
                else
                {
                    var request = new HisDataStockQryRequest(SecuUser) { RequestDate = prevDate };
                    var response = await SecuUser.Api.QueryHisDataStock(request);
                    if (response.HasError)
                    {
                        LogHelper.LogError($"查询T-1交割单失败：{response.ErrorInfo}", null);
                    }
                    else if (response.Result.Count == 0)
                    {
                        LogHelper.LogError($"没有T-1日交割单信息", null);
                    }
                    else
                    {
                        foreach (var item in response.Result)
                        {
                            PositionDictionaryKey key = new PositionDictionaryKey(item.FundAccount, item.StockCode, item.ExchangeType, item.StockAccount);
                            VALNORAHisDataStockPositionQryResponseDictionary.TryAdd(key, item);
                        }
                    }
                }
            }
            return VALNORAHisDataStockPositionQryResponseDictionary;
        }

        /// <summary> 查询交易日数据字典获取T-1日，[初始化时间 - 1] </summary>
        int GetPrevDate()
        {
            try
            {
                // Finds the current init date in the exchange-date list. The entry just before it
                // is taken as T-1, which relies on the list's order.
                var currentDateIndex = SecuUser.TradeData.ExchangeDateInfos.FindIndex(m => m.InitDate == SecuUser.InitDate);
                if (currentDateIndex == -1)
                {
                    LogHelper.LogError($"没有找到[{SecuUser.InitDate}]后一天的信息", null);
                    // Zero is the "no previous date" result for a missing current date, the first
                    // entry, or an exception; the caller checks for it.
                    return 0;
                }
                else if (currentDateIndex == 0)
                {
                    LogHelper.LogError($"已经到达最小的交易日", null);
                    return 0;
                }

                return SecuUser.TradeData.ExchangeDateInfos[currentDateIndex - 1].InitDate;

            }
            catch (Exception ex)
            {
                LogHelper.LogError($"查询交易日列表失败：{ex.Message}", null);
                return 0;
            }
        }
    }
}
