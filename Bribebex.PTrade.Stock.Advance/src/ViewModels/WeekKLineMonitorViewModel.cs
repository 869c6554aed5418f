/*
 * Watches the enabled market boards for stocks whose weekly and daily bars match configured
 * patterns, buys when the price breaks a stored level, and sells held stocks when an exit rule
 * fires. Start builds the watch list once per parameter set: InitSnapshot scans each code's
 * history, setting OpenFlag on buy candidates and CloseFlag on holdings, and Subscribe routes
 * published snapshots into a BlockingCollection that a background Consume loop drains into OnTick.
 * OnTick, the scan and GetHomeTipsInfo share the monitor map and product list under
 * _entrustBuyLock, while Entrust and the entrust refresh share per-stock committed money under
 * _entrustAmountLock. Traded records are kept in _homeInfos, saved per fund account, and their
 * Status stops later scans from trading the same stock again.
 */
using TORREBEX.Log;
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
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Exported under a fixed contract name as a non-shared IScreen part, so each resolution
    /// creates a separate instance with its own queue, lists, locks and entrust service.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("WeekKLineMonitorViewModel", typeof(IScreen))]
    public class WeekKLineMonitorViewModel : ToolPlugin
    {
        /// <summary>
        /// Built by InitParameter and exposed as Parameter; SetParameter edits this same instance
        /// in place, and both the scan rules and the per-tick exit rules read it live, so a new
        /// threshold takes effect in OnTick right away.
        /// </summary>
        private WeekKLineMonitorParameter _parameter;
        /// <summary>
        /// 操作买入的区块
        /// </summary>
        private readonly object _entrustBuyLock = new object();
        /// <summary>
        /// 操作委托金额的区块
        /// </summary>
        private readonly object _entrustAmountLock = new object();
        /// <summary>
        /// 普通下单服务
        /// </summary>
        private PluginEntrustService _entrustService;
        /// <summary>
        /// 待监控的品种列表
        /// </summary>
        private List<QuoteCode> _productItems = new List<QuoteCode>();
        /// <summary>
        /// 监控股票行情队列
        /// </summary>
        private BlockingCollection<QuoteSnapshot> _snapshotQueue = new BlockingCollection<QuoteSnapshot>();
        /// <summary>
        /// 需要监控的列表
        /// </summary>
        private Dictionary<string, WeekKLineMonitorInfo> _monitorInfos = new Dictionary<string, WeekKLineMonitorInfo>();
        /// <summary>
        /// 符合条件需要提示的列表
        /// </summary>
        private List<WeekKLineMonitorInfo> _homeInfos = new List<WeekKLineMonitorInfo>();
        /// <summary>
        /// 币种委托金额
        /// </summary>
        private Dictionary<string, double> _fundEntrustAmount = new Dictionary<string, double>();
        /// <summary>
        /// 是否第一次监控
        /// </summary>
        private bool _isFirstMonitoring = true;

        /// <summary>
        /// 是否需要参数
        /// </summary>
        protected override bool FirstNeedParameter
        {
            get { return true; }
        }

        /// <summary>
        /// 是否正在监控
        /// </summary>
        public bool IsMonitoring
        {
            // Set true by Start and false by Stop; OnTick drops every snapshot while it is false,
            // and the config dialog in SetParameter receives its current value.
            get { return GetValue(() => IsMonitoring); }
            set { SetValue(() => IsMonitoring, value); }
        }

        /// <summary>
        /// 委托记录信息
        /// </summary>
        public ObservableCollection<EntrustQryResponse> EntrustInfos
        {
            // Replaced by a new collection in InitEntrustData rather than edited in place, so
            // bindings pick up a fresh list after each refresh.
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        /// <summary>
        /// 成交记录信息
        /// </summary>
        public ObservableCollection<DealQryResponse> DealInfos
        {
            // Replaced by a new collection in InitDealData each time deal data is reloaded.
            get { return GetValue(() => DealInfos); }
            set { SetValue(() => DealInfos, value); }
        }

        /// <summary>
        /// 当前显示的选项卡
        /// </summary>
        public int CTabSelectedIndex
        {
            // Refresh queries entrusts when this is 0 and deals for any other value.
            get { return GetValue(() => CTabSelectedIndex); }
            set { SetValue(() => CTabSelectedIndex, value); }
        }

        /// <summary>
        /// 总需要初始化数量
        /// </summary>
        public int TotalCount
        {
            // Number of distinct codes InitSnapshot will scan; InitializedCount counts up to it,
            // one step per code whether or not that code's scan threw.
            get { return GetValue(() => TotalCount); }
            set { SetValue(() => TotalCount, value); }
        }

        /// <summary>
        /// 已初始化数量
        /// </summary>
        public int InitializedCount
        {
            // Reset to 0 at the start of each scan and increased after every code, including codes
            // skipped or failed inside InitSnapshotInfo.
            get { return GetValue(() => InitializedCount); }
            set { SetValue(() => InitializedCount, value); }
        }

        /// <summary>
        /// 上一个完成初始化的时间
        /// </summary>
        public int PreviousTakesTime
        {
            // Milliseconds, rounded up, that the most recent single-code scan took; e.g. a scan
            // lasting 12.3 ms is stored as 13.
            get { return GetValue(() => PreviousTakesTime); }
            set { SetValue(() => PreviousTakesTime, value); }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public WeekKLineMonitorViewModel()
        {
            // The service is fetched under this plugin's name; RegisterMessages later compares
            // message.Source with this instance to pick up replies to the plugin's own orders.
            _entrustService = PluginEntrustService.GetInstance("WeekKLineMonitorViewModel");
            EntrustInfos = new ObservableCollection<EntrustQryResponse>();
            DealInfos = new ObservableCollection<DealQryResponse>();
            UpdateGroup(162);
            // TradeMenuId is parsed from a constant and sent as PtEntrustSrc on every buy and sell
            // request; int.Parse throws if that constant is not numeric.
            TradeMenuId = int.Parse(Constant.TOOL_WEEK_KLINE_MONITOR);
        }

        /// <summary>
        /// 关闭插件时
        /// </summary>
        public override void OnClosed()
        {
            // Unsubscribing first stops new snapshots; CompleteAdding then lets Consume finish its
            // GetConsumingEnumerable loop after draining what is already queued, which ends the
            // background task. StartSnapshotConsume replaces the completed queue if data is
            // initialised again.
            UnSubscribe();
            _snapshotQueue.CompleteAdding();
            base.OnClosed();
        }

        /// <summary>
        /// 初始化参数
        /// </summary>
        protected override void InitParameter()
        {
            // Each value comes from the shared tool config section, with the literal third
            // argument as the value passed for a missing entry. With the 1 given for the loss
            // rate, the stop-loss in OnTick would need a drop below -100%, and since zero-price
            // ticks are dropped it cannot fire until a smaller rate is saved.
            _parameter = new WeekKLineMonitorParameter
            {
                IsUsed = ConfigHelper.Read<bool>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_IS_USED, false, true),
                EnableMain = ConfigHelper.Read<bool>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_EMABLE_MAIN, false, true),
                EnableSMSE = ConfigHelper.Read<bool>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_EMABLE_SMSE, false, true),
                EnableGEM = ConfigHelper.Read<bool>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_EMABLE_GEM, false, true),
                EnableKSH = ConfigHelper.Read<bool>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_EMABLE_KSH, false, true),
                MaleKLineCount = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_MALE_K_LINE_COUNT, 0, true),
                MaleKLineMaxCount = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_MALE_K_LINE_MAX_COUNT, 0, true),
                MaleKLinesUpPercent = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_MALE_K_LINE_UP_PERCENT, 0, true),
                SingleKLineCount = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_SINGLE_K_LINE_COUNT, 0, true),
                SingleUpPercent = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_SINGLE_K_LINE_UP_PERCENT, 0, true),
                DayMaleKLineMaxCount = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_DAY_MALE_K_LINE_MAX_COUNT, 0, true),
                DaySingleCount = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_DAY_SINGLE_COUNT, 0, true),
                DaySingleUpPercent = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_DAY_SINGLE_UP_PERCENT, 0, true),
                GEMDaySingleCount = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_GEM_DAY_SINGLE_COUNT, 0, true),
                GEMDaySingleUpPercent = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_GEM_DAY_SINGLE_UP_PERCENT, 0, true),
                LastPriceCondition = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_LAST_PRICE_CONDITION, 0, true),
                HighPriceToBuyPriceDays = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_HIGH_PRICE_TO_BUY_PRICE_DAYS, 0, true),
                HighPriceToLastPriceDays = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_HIGH_PRICE_TO_LAST_PRICE_DAYS, 0, true),
                HighPriceDaysOne = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_HIGH_PRICE_DAYS_ONE, 0, true),
                HighPriceDaysTwo = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_HIGH_PRICE_DAYS_TWO, 0, true),
                BusinessAmountDays = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_BUSINESS_AMOUNT_DAYS, 0, true),
                AverageBusinessAmountDays = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_AVERAGE_BUSINESS_AMOUNT_DAYS, 0, true),
                Condition3HighToLowDays = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CONDITION3_HIGH_TO_LOW_DAYS, 0, true),
                Condition3HighToLowDownPercent = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CONDITION3_HIGH_TO_LOW_DOWN_PERCENT, 0, true),
                Condition4DayMaleKlineCount = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CONDITION4_DAY_MALE_KLINE_COUNT, 0, true),
                Condition4LastToHighDays = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CONDITION4_LAST_TO_HIGH_DAYS, 0, true),
                Condition4HighPriceDaysOne = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CONDITION4_HIGH_PRICE_DAYS_ONE, 0, true),
                Condition4HighPriceDaysTwo = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CONDITION4_HIGH_PRICE_DAYS_TWO, 0, true),
                Condition4HighToLowDays = ConfigHelper.Read<int>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CONDITION4_HIGH_TO_LOW_DAYS, 0, true),
                Condition4HighToLowDownPercent = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CONDITION4_HIGH_TO_LOW_DOWN_PERCENT, 0, true),
                EnablePositionCode = ConfigHelper.Read<bool>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_EMABLE_POSITION_CODE, false, true),
                EntrustBalance = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_ENTRUST_BALANCE, 0, true),
                MaxEntrustBalance = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_MAX_ENTRUST_BALANCE, 0, true),
                EntrustPriceRateBuy = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_ENTRUST_PRICE_RATE_BUY, 0, true),
                PositionLossRate = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_POSITION_LOSS_RATE, 1, true),
                PositionProfitRate = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_POSITION_PROFIT_RATE, 1, true),
                MaxUpPercent = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_MAX_UP_PERCENT, 0.1, true),
                MaxUpPercentReturn = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_MAX_UP_PERCENT_RETURN, 0.1, true),
                GEMMaxUpPercent = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_GEMMAX_UP_PERCENT, 0.2, true),
                GEMMaxUpPercentReturn = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_GEM_MAX_UP_PERCENT_RETURN, 0.2, true),
                DownPercent = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_DOWN_PERCENT, 0.1, true),
                DownPercentByHighPrice = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_DOWN_PERCENT_BY_HIGH_PRICE, 0.1, true),
                LastKLineLowPriceRate = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_LAST_K_LINELOW_PRICE_RATE, 0.2, true),
                LastDayLowPriceRate = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_LAST_DAY_LOW_PRICE_RATE, 0.1, true),
                LastKLineUpPercent = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_LAST_K_LINE_UP_PERCENT, 0, true),
                LastKLineClosePriceRate = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_LAST_K_LINE_CLOSE_PRICE_RATE, 0, true),
                LastKLineBusinessVolumeRate = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_LAST_K_LINE_BUSINESS_VOLUME_RATE, 0, true),
                CurrKLineTurnoverRatio = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CURR_K_LINE_TURNOVER_RATIO, 0, true),
                EntrustPriceRateSell = ConfigHelper.Read<double>(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_ENTRUST_PRICE_RATE_SELL, 0, true),
            };
            // Parameter and _parameter point to the same object, so changes made through either
            // one are seen by the other.
            Parameter = _parameter;
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        protected override Task InitData()
        {
            // Saved tip records are loaded first so InitSnapshotInfo can find them in _homeInfos;
            // entrust data fills _fundEntrustAmount before any buy is sized; the consumer starts
            // last so it is running before Start subscribes to quotes.
            InitOptionData();
            InitEntrustData();
            InitDealData();
            StartSnapshotConsume();
            return base.InitData();
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        protected override void SetParameter()
        {
            // The dialog receives the current parameters and the monitoring state; values are
            // copied back only when it returns true, so cancelling leaves _parameter unchanged.
            var viewModel = new WeekKLineMonitorConfigViewModel(Parameter, IsMonitoring);
            var result = WindowManager.ShowDialog(viewModel);
            if (result.HasValue && result.Value)
            {
                // Resetting this makes the next Start rerun Initialize and rescan with the new
                // rules; flags already computed stay as they are until that rescan, though OnTick
                // reads thresholds such as loss and profit rates from _parameter at once.
                _isFirstMonitoring = true;
                // IsUsed is not taken from the dialog, so it keeps the value read in
                // InitParameter.
                _parameter.EnableMain = viewModel.EnableMain;
                _parameter.EnableSMSE = viewModel.EnableSMSE;
                _parameter.EnableGEM = viewModel.EnableGEM;
                _parameter.EnableKSH = viewModel.EnableKSH;
                _parameter.MaleKLineCount = viewModel.MaleKLineCount;
                _parameter.MaleKLineMaxCount = viewModel.MaleKLineMaxCount;
                _parameter.MaleKLinesUpPercent = viewModel.MaleKLinesUpPercent;
                _parameter.SingleKLineCount = viewModel.SingleKLineCount;
                _parameter.SingleUpPercent = viewModel.SingleUpPercent;
                _parameter.DayMaleKLineMaxCount = viewModel.DayMaleKLineMaxCount;
                _parameter.DaySingleCount = viewModel.DaySingleCount;
                _parameter.DaySingleUpPercent = viewModel.DaySingleUpPercent;
                _parameter.GEMDaySingleCount = viewModel.GEMDaySingleCount;
                _parameter.GEMDaySingleUpPercent = viewModel.GEMDaySingleUpPercent;
                _parameter.LastPriceCondition = viewModel.LastPriceCondition;
                _parameter.HighPriceToBuyPriceDays = viewModel.HighPriceToBuyPriceDays;
                _parameter.HighPriceToLastPriceDays = viewModel.HighPriceToLastPriceDays;
                _parameter.HighPriceDaysOne = viewModel.HighPriceDaysOne;
                _parameter.HighPriceDaysTwo = viewModel.HighPriceDaysTwo;
                _parameter.BusinessAmountDays = viewModel.BusinessAmountDays;
                _parameter.AverageBusinessAmountDays = viewModel.AverageBusinessAmountDays;
                _parameter.Condition3HighToLowDays = viewModel.Condition3HighToLowDays;
                _parameter.Condition3HighToLowDownPercent = viewModel.Condition3HighToLowDownPercent;
                _parameter.Condition4DayMaleKlineCount = viewModel.Condition4DayMaleKlineCount;
                _parameter.Condition4LastToHighDays = viewModel.Condition4LastToHighDays;
                _parameter.Condition4HighPriceDaysOne = viewModel.Condition4HighPriceDaysOne;
                _parameter.Condition4HighPriceDaysTwo = viewModel.Condition4HighPriceDaysTwo;
                _parameter.Condition4HighToLowDays = viewModel.Condition4HighToLowDays;
                _parameter.Condition4HighToLowDownPercent = viewModel.Condition4HighToLowDownPercent;
                _parameter.EnablePositionCode = viewModel.EnablePositionCode;
                _parameter.EntrustBalance = viewModel.EntrustBalance;
                _parameter.MaxEntrustBalance = viewModel.MaxEntrustBalance;
                _parameter.EntrustPriceRateBuy = viewModel.EntrustPriceRateBuy;
                _parameter.PositionLossRate = viewModel.PositionLossRate;
                _parameter.PositionProfitRate = viewModel.PositionProfitRate;
                _parameter.MaxUpPercent = viewModel.MaxUpPercent;
                _parameter.MaxUpPercentReturn = viewModel.MaxUpPercentReturn;
                _parameter.GEMMaxUpPercent = viewModel.GEMMaxUpPercent;
                _parameter.GEMMaxUpPercentReturn = viewModel.GEMMaxUpPercentReturn;
                _parameter.DownPercent = viewModel.DownPercent;
                _parameter.DownPercentByHighPrice = viewModel.DownPercentByHighPrice;
                _parameter.LastKLineLowPriceRate = viewModel.LastKLineLowPriceRate;
                _parameter.LastDayLowPriceRate = viewModel.LastDayLowPriceRate;
                _parameter.LastKLineUpPercent = viewModel.LastKLineUpPercent;
                _parameter.LastKLineClosePriceRate = viewModel.LastKLineClosePriceRate;
                _parameter.LastKLineBusinessVolumeRate = viewModel.LastKLineBusinessVolumeRate;
                _parameter.CurrKLineTurnoverRatio = viewModel.CurrKLineTurnoverRatio;
                _parameter.EntrustPriceRateSell = viewModel.EntrustPriceRateSell;
            }
        }

        /// <summary>
        /// 保存参数
        /// </summary>
        protected override void SaveParameter()
        {
            // Writes every field back under the same keys InitParameter reads, so the next
            // InitParameter sees what is saved here; nothing is written before InitParameter has
            // run.
            if (_parameter != null)
            {
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_IS_USED, _parameter.IsUsed, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_EMABLE_MAIN, _parameter.EnableMain, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_EMABLE_SMSE, _parameter.EnableSMSE, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_EMABLE_GEM, _parameter.EnableGEM, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_EMABLE_KSH, _parameter.EnableKSH, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_MALE_K_LINE_COUNT, _parameter.MaleKLineCount, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_MALE_K_LINE_MAX_COUNT, _parameter.MaleKLineMaxCount, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_MALE_K_LINE_UP_PERCENT, _parameter.MaleKLinesUpPercent, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_SINGLE_K_LINE_COUNT, _parameter.SingleKLineCount, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_SINGLE_K_LINE_UP_PERCENT, _parameter.SingleUpPercent, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_DAY_MALE_K_LINE_MAX_COUNT, _parameter.DayMaleKLineMaxCount, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_DAY_SINGLE_COUNT, _parameter.DaySingleCount, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_DAY_SINGLE_UP_PERCENT, _parameter.DaySingleUpPercent, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_GEM_DAY_SINGLE_COUNT, _parameter.GEMDaySingleCount, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_GEM_DAY_SINGLE_UP_PERCENT, _parameter.GEMDaySingleUpPercent, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_LAST_PRICE_CONDITION, _parameter.LastPriceCondition, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_HIGH_PRICE_TO_BUY_PRICE_DAYS, _parameter.HighPriceToBuyPriceDays, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_HIGH_PRICE_TO_LAST_PRICE_DAYS, _parameter.HighPriceToLastPriceDays, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_HIGH_PRICE_DAYS_ONE, _parameter.HighPriceDaysOne, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_HIGH_PRICE_DAYS_TWO, _parameter.HighPriceDaysTwo, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_BUSINESS_AMOUNT_DAYS, _parameter.BusinessAmountDays, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_AVERAGE_BUSINESS_AMOUNT_DAYS, _parameter.AverageBusinessAmountDays, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CONDITION3_HIGH_TO_LOW_DAYS, _parameter.Condition3HighToLowDays, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CONDITION3_HIGH_TO_LOW_DOWN_PERCENT, _parameter.Condition3HighToLowDownPercent, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CONDITION4_DAY_MALE_KLINE_COUNT, _parameter.Condition4DayMaleKlineCount, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CONDITION4_LAST_TO_HIGH_DAYS, _parameter.Condition4LastToHighDays, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CONDITION4_HIGH_PRICE_DAYS_ONE, _parameter.Condition4HighPriceDaysOne, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CONDITION4_HIGH_PRICE_DAYS_TWO, _parameter.Condition4HighPriceDaysTwo, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CONDITION4_HIGH_TO_LOW_DAYS, _parameter.Condition4HighToLowDays, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CONDITION4_HIGH_TO_LOW_DOWN_PERCENT, _parameter.Condition4HighToLowDownPercent, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_EMABLE_POSITION_CODE, _parameter.EnablePositionCode, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_ENTRUST_BALANCE, _parameter.EntrustBalance, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_MAX_ENTRUST_BALANCE, _parameter.MaxEntrustBalance, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_ENTRUST_PRICE_RATE_BUY, _parameter.EntrustPriceRateBuy, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_POSITION_LOSS_RATE, _parameter.PositionLossRate, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_POSITION_PROFIT_RATE, _parameter.PositionProfitRate, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_MAX_UP_PERCENT, _parameter.MaxUpPercent, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_MAX_UP_PERCENT_RETURN, _parameter.MaxUpPercentReturn, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_GEMMAX_UP_PERCENT, _parameter.GEMMaxUpPercent, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_GEM_MAX_UP_PERCENT_RETURN, _parameter.GEMMaxUpPercentReturn, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_DOWN_PERCENT, _parameter.DownPercent, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_DOWN_PERCENT_BY_HIGH_PRICE, _parameter.DownPercentByHighPrice, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_LAST_K_LINELOW_PRICE_RATE, _parameter.LastKLineLowPriceRate, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_LAST_DAY_LOW_PRICE_RATE, _parameter.LastDayLowPriceRate, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_LAST_K_LINE_UP_PERCENT, _parameter.LastKLineUpPercent, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_LAST_K_LINE_CLOSE_PRICE_RATE, _parameter.LastKLineClosePriceRate, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_LAST_K_LINE_BUSINESS_VOLUME_RATE, _parameter.LastKLineBusinessVolumeRate, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_CURR_K_LINE_TURNOVER_RATIO, _parameter.CurrKLineTurnoverRatio, true);
                ConfigHelper.Save(ConfigKeys.DEFAULT_TOOL_CONFIG, ConfigKeys.TOOL_ENTRUST_PRICE_RATE_SELL, _parameter.EntrustPriceRateSell, true);
            }
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="isTimeSave">是否定时保存</param>
        protected override void SaveData(bool isTimeSave = false)
        {
            // Only the tip records are persisted; isTimeSave is not used, so timed and final saves
            // write the same data.
            SaveOptionData();
        }

        /// <summary>
        /// 注册消息
        /// </summary>
        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // Generic entrust and deal updates reload the grids only for the current fund account
            // and only while IsIdle, so they are filtered out while Refresh is querying; Refresh
            // reloads the grid itself afterwards.
            SubscribeMessage<EntrustInfoUpdateMessage>(o => InitEntrustData(), delegate (EntrustInfoUpdateMessage message) { return message.FundAccount == SecuUser.FundAccount && IsIdle; }, ThreadOption.UIThread);
            SubscribeMessage<DealInfoUpdateMessage>(o => InitDealData(), delegate (DealInfoUpdateMessage message) { return message.FundAccount == SecuUser.FundAccount && IsIdle; }, ThreadOption.UIThread);

            // Replies tagged with this plugin's own entrust service reload regardless of IsIdle;
            // all four handlers run on the UI thread, and the entrust reload also recomputes
            // committed buy money.
            SubscribeMessage<ResponseEntrustInfoUpdateMessage>(o => InitEntrustData(), delegate (ResponseEntrustInfoUpdateMessage message) { return message.Source == _entrustService && message.FundAccount == SecuUser.FundAccount; }, ThreadOption.UIThread);
            SubscribeMessage<ResponseDealInfoUpdateMessage>(o => InitDealData(), delegate (ResponseDealInfoUpdateMessage message) { return message.Source == _entrustService && message.FundAccount == SecuUser.FundAccount; }, ThreadOption.UIThread);
            // The quote handler is attached here at registration; Subscribe detaches and
            // reattaches it so it is never attached twice, and UnSubscribe detaches it.
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
        }

        /// <summary>
        /// 开始命令
        /// </summary>
        public ICommand StartCommand
        {
            // A new AsyncCommand is built on every get; Start's own IsReady check is what keeps
            // runs from overlapping.
            get { return new AsyncCommand(Start); }
        }

        /// <summary>
        /// 开始监控
        /// </summary>
        private async Task Start()
        {
            // IsReady acts as a busy flag shared with Stop and Refresh; Start returns at once
            // while monitoring or while another command holds the flag.
            if (!IsReady || IsMonitoring)
            {
                return;
            }
            IsReady = false;
            try
            {
                LogPlugin.AddLog("开始监控", HSLogLevel.Info);
                // IsMonitoring is set before the scan, so OnTick accepts ticks as soon as
                // Subscribe attaches the handler; if a later step throws, it stays true and only
                // the message is logged, so Stop is still available.
                IsMonitoring = true;
                // Positions must be present before Initialize because HasPosition decides
                // CloseFlag from them; a failed query is only logged and the scan goes on with
                // whatever positions are cached.
                await GetPositionCode();
                // Does nothing after its first call until SetParameter resets _isFirstMonitoring,
                // so stopping and starting again reuses the existing watch list.
                Initialize();
                Subscribe();
            }
            catch (Exception ex)
            {
                LogPlugin.AddLog(ex.Message, HSLogLevel.Error);
            }
            finally
            {
                // Commands are re-enabled even when a step above threw.
                IsReady = true;
            }
        }

        /// <summary>
        /// 停止命令
        /// </summary>
        public ICommand StopCommand
        {
            get { return new DelegateCommand(Stop); }
        }

        /// <summary>
        /// 停止监控
        /// </summary>
        private void Stop()
        {
            // Stop does not clear the monitor map or any flags; it only detaches quotes and makes
            // OnTick reject further ticks, so a later Start resumes with the same list.
            if (!IsReady || !IsMonitoring)
            {
                return;
            }
            IsReady = false;
            LogPlugin.AddLog("停止监控", HSLogLevel.Info);
            // Quotes are detached before IsMonitoring turns false; snapshots already queued are
            // still consumed, but OnTick returns early once the flag is false.
            UnSubscribe();
            IsMonitoring = false;
            IsReady = true;
        }

        /// <summary>
        /// 刷新命令
        /// </summary>
        public ICommand RefreshCommand
        {
            get { return new AsyncCommand(Refresh); }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private async Task Refresh()
        {
            // Needs both IsReady and IsIdle; IsIdle is cleared for the query so the
            // IsIdle-filtered update messages in RegisterMessages are ignored until the grid is
            // reloaded below.
            if (!IsReady || !IsIdle)
            {
                return;
            }
            IsIdle = false;
            if (CTabSelectedIndex == 0)
            {
                // On success the refreshed cached trade data is read back through InitEntrustData,
                // which also recomputes committed buy money.
                var reply = await SecuUser.TradeData.QueryEntrustInfo();
                if (reply.HasError)
                {
                    MessageBox.Error(string.Format("委托查询失败（{0}）。", reply.ErrorInfo), "提示");
                }
                else
                {
                    this.InitEntrustData();
                }
            }
            else
            {
                var reply = await SecuUser.TradeData.QueryDealInfo();
                if (reply.HasError)
                {
                    MessageBox.Error(string.Format("成交查询失败（{0}）。", reply.ErrorInfo), "提示");
                }
                else
                {
                    this.InitDealData();
                }
            }
            IsIdle = true;
        }

        /// <summary>
        /// 获取仓位代码
        /// </summary>
        private async Task GetPositionCode()
        {
            // Positions are queried only when none are cached; an existing list is not refreshed
            // here.
            if (SecuUser.TradeData.PositionInfos == null)
            {
                var reply = await SecuUser.TradeData.QueryPositionInfo();
                if (reply.HasError)
                {
                    LogPlugin.AddLog(string.Format("仓位查询失败（{0}）。", reply.ErrorInfo), HSLogLevel.Info);
                }
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Initialize()
        {
            // The flag is cleared before the product list is requested, so a failed or partial
            // load is not retried by the next Start.
            if (!_isFirstMonitoring)
            {
                return;
            }
            _isFirstMonitoring = false;
            // GetProducts supplies market-level codes; InitSnapshot is the callback that receives
            // the expanded snapshot list, and Initialized is passed as the third argument.
            QuoteHelper.GetProductList(GetProducts(), InitSnapshot, Initialized);
        }

        /// <summary>
        /// 获取需要监控的商品列表
        /// </summary>
        private List<QuoteCode> GetProducts()
        {
            // Builds one market-only QuoteCode per enabled board, the main board adding both SH
            // and SZ; with every board disabled the list is empty and nothing is scanned.
            var productItems = new List<QuoteCode>();
            if (_parameter.EnableMain)
            {
                productItems.Add(new QuoteCode { MarketCode = "SH" });
                productItems.Add(new QuoteCode { MarketCode = "SZ" });
            }
            if (_parameter.EnableSMSE)
            {
                productItems.Add(new QuoteCode { MarketCode = "ZX" });
            }
            if (_parameter.EnableGEM)
            {
                productItems.Add(new QuoteCode { MarketCode = "CY" });
            }
            if (_parameter.EnableKSH)
            {
                productItems.Add(new QuoteCode { MarketCode = "KC" });
            }
            return productItems;
        }

        /// <summary>
        /// 初始化商品信息
        /// </summary>
        /// <param name="snapshots">商品信息列表</param>
        private void InitSnapshot(List<QuoteSnapshot> snapshots)
        {
            // Codes listed under more than one board are reduced by QuoteCodeDistinctProvince
            // before counting, so TotalCount is the number of codes actually scanned.
            var quoteCodes = snapshots.Distinct<QuoteCode>(new QuoteCodeDistinctProvince()).ToList();
            TotalCount = quoteCodes.Count;
            InitializedCount = PreviousTakesTime = 0;
            // Both collections are cleared under the lock OnTick holds, so a tick never sees them
            // half cleared; _homeInfos is kept so saved statuses survive the rescan.
            lock (_entrustBuyLock)
            {
                _productItems.Clear();
                _monitorInfos.Clear();
            }
            // Codes are scanned one after another; an exception from one code is logged and the
            // loop moves on to the next.
            foreach (var quoteCode in quoteCodes)
            {
                var beginTime = DateTime.Now;
                try
                {
                    InitSnapshotInfo(quoteCode);
                }
                catch (Exception ex)
                {
                    LogPlugin.AddLog(string.Format("初始化商品信息出错（{0}），{1}。", quoteCode.ProdCode, ex.Message), HSLogLevel.Error);
                }
                InitializedCount++;
                // Elapsed time is rounded up to whole milliseconds, e.g. 0.4 ms becomes 1.
                PreviousTakesTime = (int)Math.Ceiling(DateTime.Now.Subtract(beginTime).TotalMilliseconds);
            }
        }

        /// <summary>
        /// 初始化商品信息
        /// </summary>
        private void InitSnapshotInfo(QuoteCode quoteCode)
        {
            // A snapshot whose name contains 退 is skipped; a null snapshot is not skipped, and the
            // scan continues with the bar history.
            var snapshot = QuoteHelper.GetSnapshot(quoteCode.ProdCode, quoteCode.MarketCode);
            if (snapshot != null && snapshot.Name.Contains("退"))
            {
                return;
            }
            var exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(quoteCode.MarketCode);
            // Product code plus exchange type is the key form OnTick, Entrust and GetHomeTipsInfo
            // also build, so all of them address the same entry.
            var key = quoteCode.ProdCode + exchangeType;
            // An existing tip record is reused so its Status and flags from earlier trades carry
            // into this scan; a record whose Status reached 3 through GetHomeTipsInfo leaves the
            // code out of monitoring for good.
            var monitorInfo = _homeInfos.FirstOrDefault(o => o.QuoteCode.ProdCode == quoteCode.ProdCode && o.ExchangeType == exchangeType);
            if (monitorInfo != null && monitorInfo.Status == 3)
            {
                return;
            }
            if (monitorInfo == null)
            {
                monitorInfo = new WeekKLineMonitorInfo
                {
                    QuoteCode = quoteCode,
                    ExchangeType = exchangeType
                };
            }

            #region 周K线

            // Up to 53 weekly bars with backward rights adjustment are requested and reversed, and
            // the code then treats index 0 as the newest bar; fewer than two bars skips the code.
            var kLines = QuoteHelper.GetKLineByOffset(quoteCode.ProdCode, quoteCode.MarketCode, KLinePeriod.Weekly, date: 0, time: -1,
                count: 53, direction: SearchDirection.Backward, mode: RightRecoveryMode.Backward).Reverse().ToList();
            if (kLines.Count < 2)
            {
                return;
            }
            // Dropping index 0 removes the newest bar, so kLines[0] is the previous week and at
            // most 52 bars remain for the rules.
            kLines.RemoveAt(0);

            #endregion

            #region 日K线

            // Same pattern for daily bars: up to 251 requested, newest dropped, so kLines1[0] is
            // the previous day and at most 250 remain.
            var kLines1 = QuoteHelper.GetKLineByOffset(quoteCode.ProdCode, quoteCode.MarketCode, KLinePeriod.Daily, date: 0, time: -1,
                count: 251, direction: SearchDirection.Backward, mode: RightRecoveryMode.Backward).Reverse().ToList();
            if (kLines1.Count < 2)
            {
                return;
            }
            kLines1.RemoveAt(0);

            #endregion

            //平仓监控
            if (!new string[] { "5", "6" }.Contains(monitorInfo.Status.ToString()) && !monitorInfo.CloseFlag)
            {
                // Close monitoring applies when Status is not 5 or 6 and CloseFlag is not already
                // set; the flag turns true only for a holding with EnableAmount above zero.
                monitorInfo.CloseFlag = HasPosition(quoteCode.ProdCode, exchangeType);
                if (monitorInfo.CloseFlag)
                {
                    // Reference values for OnTick's exit rules are frozen here from the previous
                    // weekly and daily bars; e.g. a weekly close of 11 after a previous close of
                    // 10 gives LastWeekKLineUpPercent 0.1.
                    monitorInfo.LastWeekKLineUpPercent = ((kLines[0].ClosePrice - kLines[0].PreClosePrice) / kLines[0].PreClosePrice).CastTo(0.0);
                    monitorInfo.LastWeekKLineClosePrice = kLines[0].ClosePrice;
                    monitorInfo.LastWeekKLineLowPrice = kLines[0].LowPrice;
                    monitorInfo.LastWeekKLineBusinessVolumn = kLines[0].Amount;
                    // kLines has at least one bar here, so the guard only protects reading the
                    // second bar; with a single bar PreviousWeekKLineLowPrice keeps whatever value
                    // the record already had.
                    if (kLines.Count >= 2)
                    {
                        monitorInfo.PreviousWeekKLineLowPrice = kLines[1].LowPrice;
                    }
                    monitorInfo.LastDayKLineLowPrice = kLines1[0].LowPrice;
                }
            }

            //开仓监控
            if (!new string[] { "4", "6" }.Contains(monitorInfo.Status.ToString())
                && (_parameter.EnablePositionCode || (!monitorInfo.CloseFlag && !new string[] { "5", "6" }.Contains(monitorInfo.Status.ToString()))))
            {
                // Open monitoring runs when Status is not 4 or 6 and either EnablePositionCode is
                // on or the stock is neither held nor in Status 5 or 6; with EnablePositionCode
                // off a held stock is never a buy candidate. OpenFlag is recomputed on every scan,
                // so an earlier pass can turn into a fail.
                monitorInfo.OpenFlag = IsPowerList_K_line(kLines, kLines1, quoteCode);
                if (monitorInfo.OpenFlag)
                {
                    // These are the breakout levels OnTick compares with, picked by
                    // LastPriceCondition: 0 weekly high, 1 weekly close, 2 daily high, 3
                    // LastDaysKLineHighPrice, 4 LastDaysHighPrice.
                    monitorInfo.LastDayKLineHighPrice = kLines1[0].HighPrice;
                    monitorInfo.LastWeekKLineHighPrice = kLines[0].HighPrice;
                    monitorInfo.LastWeekKLineClosePrice = kLines[0].ClosePrice;
                    if (_parameter.HighPriceToLastPriceDays > 0)
                    {
                        // Highest high of the latest N daily bars, or of all bars when fewer
                        // exist; e.g. N of 3 with highs 10.2, 10.5 and 9.9 gives 10.5. With N at 0
                        // the field keeps its earlier value.
                        monitorInfo.LastDaysKLineHighPrice = (kLines1.Count <= _parameter.HighPriceToLastPriceDays ? kLines1 : kLines1.Take(_parameter.HighPriceToLastPriceDays)).Max(o => o.HighPrice);
                    }
                    if (_parameter.Condition4LastToHighDays > 0)
                    {
                        monitorInfo.LastDaysHighPrice = (kLines1.Count <= _parameter.Condition4LastToHighDays ? kLines1 : kLines1.Take(_parameter.Condition4LastToHighDays)).Max(o => o.HighPrice);
                    }
                }
            }
            if (monitorInfo.OpenFlag || monitorInfo.CloseFlag)
            {
                // Only codes with at least one flag enter the map and the subscription list; Add
                // throws for a key already present, and InitSnapshot logs that for the code.
                lock (_entrustBuyLock)
                {
                    _monitorInfos.Add(key, monitorInfo);
                    _productItems.Add(quoteCode);
                }
            }
        }

        /// <summary>创业板（"CY"）的代码：行情把它列在深交所下，按代码段分出（同行情适配器的板块表）</summary>
        private static bool IsGEM(QuoteCode quoteCode) => quoteCode.MarketCode == "XSHE" && (quoteCode.ProdCode.StartsWith("300") || quoteCode.ProdCode.StartsWith("301"));

        /// <summary>
        /// 开仓条件 一/二/三根男
        /// </summary>
        private bool IsPowerList_K_line(IList<KLineInfo> kLines, IList<KLineInfo> kLines1, QuoteCode quoteCode)
        {
            // Returns true only when every enabled weekly, daily and LastPriceCondition rule
            // passes, returning false at the first failure; bars are read newest first, as
            // InitSnapshotInfo prepared them.
            var isMale = true;
            var max1 = 0;//第一个条件元素获取区间最大索引
            //周
            if (_parameter.MaleKLineCount > _parameter.MaleKLineMaxCount)//K线数量
            {
                // A required male streak longer than the allowed maximum can never pass, so the
                // code is rejected at once.
                return false;
            }

            //最大区间
            max1 = Math.Max(_parameter.MaleKLineMaxCount + 1, _parameter.SingleKLineCount);
            // The weekly loop looks at max(MaleKLineMaxCount + 1, SingleKLineCount) bars; e.g.
            // MaleKLineCount 2, MaleKLineMaxCount 4 and SingleKLineCount 3 give 5 bars, indexes 0
            // to 4.
            var closePrice = kLines[0].ClosePrice;
            decimal openPrice = 0;
            for (int i = 0; i < kLines.Count; i++)
            {
                if (i >= max1)
                {
                    break;
                }
                // Any of the first SingleKLineCount weeks whose body gain (close over open)
                // reaches SingleUpPercent rejects the code.
                if (i < _parameter.SingleKLineCount && ChangePct(kLines[i]).DoubleGreaterThanEquals(_parameter.SingleUpPercent))
                {
                    return false;
                }
                // isMale latches false at the first non-male week, ending the streak; the first
                // MaleKLineCount weeks must all be male, and a streak still running at index
                // MaleKLineMaxCount rejects. In the example above, weeks 0 and 1 must be male and
                // week 4 must not extend the streak.
                if (isMale)
                {
                    isMale = IsMaleKLine(kLines[i]);//是男线
                    if (i < _parameter.MaleKLineCount && !isMale)//如果是一根阳线。不是阳线时就返回错误
                    {
                        return false;
                    }
                    if (isMale)
                    {
                        //K线都是大阳线,超出指定K线就返回错误
                        if (i >= _parameter.MaleKLineMaxCount)
                        {
                            return false;
                        }
                        // openPrice ends as the previous close of the oldest week in the streak,
                        // so the gain tested next spans the whole streak.
                        openPrice = kLines[i].PreClosePrice;
                    }
                }
            }
            //连续阳线累计涨幅
            if ((openPrice == 0 ? 0.0 : ((closePrice - openPrice) / openPrice).CastTo(0.0)).DoubleGreaterThanEquals(_parameter.MaleKLinesUpPercent))
            {
                // The streak's gain (kLines[0].ClosePrice - openPrice) / openPrice must stay below
                // MaleKLinesUpPercent; e.g. a start of 10 and a latest close of 11 give 0.1,
                // passing a 0.15 limit. With no male week openPrice stays 0, the gain counts as 0,
                // and a limit of 0 or less rejects.
                return false;
            }

            //日
            var tdaySingleCount = IsGEM(quoteCode) ? _parameter.GEMDaySingleCount : _parameter.DaySingleCount;
            // The daily count and limit switch to the GEM-prefixed parameters when IsGEM returns
            // true for the code.
            var tdaySingleUpPercent = IsGEM(quoteCode) ? _parameter.GEMDaySingleUpPercent : _parameter.DaySingleUpPercent;

            // Length of the daily male streak counted from the newest bar; condition 4 compares it
            // with Condition4DayMaleKlineCount.
            var maleDayKLineCount = 0;//K线数量

            isMale = true;
            //最大区间
            max1 = Math.Max(_parameter.DayMaleKLineMaxCount + 1, tdaySingleCount);

            // Same window rule as the weekly loop, max(DayMaleKLineMaxCount + 1, daily single
            // count) bars; here a single-day body gain strictly above the limit rejects, whereas
            // the weekly check also rejects on equality.
            for (int i = 0; i < kLines1.Count; i++)
            {
                if (i >= max1)
                {
                    break;
                }
                if (i < tdaySingleCount && ChangePct(kLines1[i]).DoubleGreaterThan(tdaySingleUpPercent))
                {
                    return false;
                }
                // A daily streak reaching index DayMaleKLineMaxCount rejects; e.g. with a maximum
                // of 3, days 0 to 2 male and day 3 not male give maleDayKLineCount 3, while a male
                // day 3 fails.
                if (i < _parameter.DayMaleKLineMaxCount + 1)
                {
                    if (isMale)
                    {
                        isMale = IsMaleKLine(kLines1[i]);//是男线
                        if (isMale)
                        {
                            //K线都是大阳线,超出指定K线就返回错误
                            if (i >= _parameter.DayMaleKLineMaxCount)
                            {
                                return false;
                            }
                            maleDayKLineCount = i + 1;
                        }
                    }
                }
            }

            //最近一根K线的最高价,最近一根K线判定
            if (new string[] { "0", "1", "2" }.Contains(_parameter.LastPriceCondition.ToString()))
            {
                //最近一根K线的最高价买入
                if (_parameter.HighPriceToBuyPriceDays > 0)
                {
                    // For conditions 0 to 2 the reference is the weekly high, the weekly close or
                    // the daily high, and no daily bar in the last HighPriceToBuyPriceDays may
                    // have a higher high. For condition 2 the reference is itself one of those
                    // highs, so it passes only when day 0 holds the period high.
                    var price = kLines[0].HighPrice;
                    if (_parameter.LastPriceCondition == 1)
                    {
                        price = kLines[0].ClosePrice;
                    }
                    else if (_parameter.LastPriceCondition == 2)
                    {
                        price = kLines1[0].HighPrice;
                    }
                    var kLines3 = kLines1;
                    if (kLines1.Count > _parameter.HighPriceToBuyPriceDays)
                    {
                        kLines3 = kLines1.Take(_parameter.HighPriceToBuyPriceDays).ToList();
                    }
                    if (kLines3.Max(o => o.HighPrice) > price)
                    {
                        return false;
                    }
                }

                //最近一根K线超过日线最高价,最近一根K线判定
                if (_parameter.LastPriceCondition == 2)
                {
                    // Condition 2 also needs a female latest day whose amount is below the
                    // five-day average, an average that includes that day; e.g. amounts 90, 100,
                    // 110, 120 and 130 average 110, so 90 passes.
                    if (!IsFemaleKLine(kLines1[0]))
                    {
                        return false;
                    }
                    var avg = (kLines1.Count <= 5 ? kLines1 : kLines1.Take(5)).Average(o => o.Amount);
                    if (kLines1[0].Amount >= avg)
                    {
                        return false;
                    }
                }
            }
            else if (_parameter.LastPriceCondition == 3)
            {
                // Condition 3 needs a female latest day, then up to three further checks, each
                // skipped when its day counts are 0.
                if (!IsFemaleKLine(kLines1[0]))
                {
                    return false;
                }
                if (_parameter.HighPriceDaysOne > 0 && _parameter.HighPriceDaysTwo > 0)
                {
                    var price = _parameter.HighPriceDaysOne;
                    var price1 = _parameter.HighPriceDaysTwo;
                    // The top high of the newest HighPriceDaysOne days must exceed the top high of
                    // the following HighPriceDaysTwo days, and too few bars to leave any later
                    // days rejects; e.g. 5 and 10 with days 0 to 4 peaking at 12 and days 5 to 14
                    // at 11.5 passes.
                    if (kLines1.Count <= price)
                    {
                        return false;
                    }
                    var tdPrice = kLines1.Take(price).Max(o => o.HighPrice);
                    var kLines2 = kLines1.Skip(price).ToList();
                    var tdPrice1 = (kLines2.Count <= price1 ? kLines2 : kLines2.Take(price1)).Max(o => o.HighPrice);
                    if (tdPrice <= tdPrice1)//X日内最高价>其后Y日内最高价
                    {
                        return false;
                    }
                }
                if (_parameter.BusinessAmountDays > 0 && _parameter.AverageBusinessAmountDays > 0)
                {
                    var days = _parameter.BusinessAmountDays;
                    var days1 = _parameter.AverageBusinessAmountDays;

                    //平均成交额
                    var avgAmount = (kLines1.Count <= days1 ? kLines1 : kLines1.Take(days1)).Average(o => o.Amount);
                    //最近X天成交额都需小于平均成交额
                    var amounts = (kLines1.Count <= days ? kLines1 : kLines1.Take(days));
                    // Every one of the latest BusinessAmountDays daily amounts must be below the
                    // average over AverageBusinessAmountDays days; a single amount equal to or
                    // above it rejects.
                    if (amounts.Any(o => o.Amount >= avgAmount))
                    {
                        return false;
                    }
                }
                if (_parameter.Condition3HighToLowDays > 0)
                {
                    var days = _parameter.Condition3HighToLowDays;
                    var kLines2 = kLines1.Count <= days ? kLines1 : kLines1.Take(days);

                    // Finds the window's highest high and the first, newest index holding it; when
                    // the peak is the latest day the drawdown check is skipped.
                    var highPrice = kLines2.Max(o => o.HighPrice);//区间内最高价
                    var index = kLines2.ToList().FindIndex(o => o.HighPrice == highPrice);//最高价开始天数
                    if (index != 0)
                    {
                        // The lowest low of the days newer than the peak must lie more than the
                        // percent below the peak; e.g. peak 20 at index 3 with lowest low 17 over
                        // days 0 to 2 gives (17 - 20) / 20 = -0.15, passing a 0.1 limit, while
                        // 18.5 gives -0.075 and rejects.
                        if (((kLines2.Take(index).Min(o => o.LowPrice) - highPrice) / highPrice).CastTo(0.0).DoubleGreaterThanEquals(-_parameter.Condition3HighToLowDownPercent))
                        {
                            return false;
                        }
                    }
                }
            }

            //4号
            else if (_parameter.LastPriceCondition == 4)
            {
                // Condition 4 needs a daily male streak of at least Condition4DayMaleKlineCount
                // from the loop above, then repeats the two-window high check and the drawdown
                // check with Condition4 parameters; it has no female-day or amount check.
                if (maleDayKLineCount < _parameter.Condition4DayMaleKlineCount)
                {
                    return false;
                }
                if (_parameter.Condition4HighPriceDaysOne > 0 && _parameter.Condition4HighPriceDaysTwo > 0)
                {
                    var price = _parameter.Condition4HighPriceDaysOne;
                    var price1 = _parameter.Condition4HighPriceDaysTwo;
                    if (kLines1.Count <= price)
                    {
                        return false;
                    }
                    var tdPrice = kLines1.Take(price).Max(o => o.HighPrice);
                    var kLines2 = kLines1.Skip(price).ToList();
                    var tdPrice1 = (kLines2.Count <= price1 ? kLines2 : kLines2.Take(price1)).Max(o => o.HighPrice);
                    if (tdPrice <= tdPrice1)//X日内最高价>其后Y日内最高价
                    {
                        return false;
                    }
                }
                if (_parameter.Condition4HighToLowDays > 0)
                {
                    var days = _parameter.Condition4HighToLowDays;
                    var kLines2 = kLines1.Count <= days ? kLines1 : kLines1.Take(days);

                    var highPrice = kLines2.Max(o => o.HighPrice);//区间内最高价
                    var index = kLines2.ToList().FindIndex(o => o.HighPrice == highPrice);//最高价开始天数
                    if (index != 0)
                    {
                        if (((kLines2.Take(index).Min(o => o.LowPrice) - highPrice) / highPrice).CastTo(0.0).DoubleGreaterThanEquals(-_parameter.Condition4HighToLowDownPercent))
                        {
                            return false;
                        }
                    }
                }
            }
            // Any LastPriceCondition other than 0 to 4 arrives here after only the weekly and
            // daily streak checks.
            return true;
        }

        /// <summary>
        /// 是否有仓位
        /// </summary>
        /// <param name="stockCode">股票代码</param>
        /// <param name="exchangeType">交易所代码</param>
        /// <returns></returns>
        private bool HasPosition(string stockCode, string exchangeType)
        {
            // A position counts only when EnableAmount is above zero, so a holding with nothing
            // currently sellable does not set CloseFlag.
            return SecuUser.TradeData.GetPositionInfos(o => o.StockCode == stockCode && o.ExchangeType == exchangeType && o.EnableAmount > 0).FirstOrDefault() != null;
        }

        /// <summary>
        /// 男性K线
        /// </summary>
        /// <param name="kLine"></param>
        /// <returns></returns>
        private bool IsMaleKLine(KLineInfo kLine)
        {
            // Male means close above open, or a flat bar closing at or above the previous close.
            return kLine.ClosePrice > kLine.OpenPrice || (kLine.ClosePrice == kLine.OpenPrice && kLine.ClosePrice >= kLine.PreClosePrice);
        }

        /// <summary>
        /// 女性K线
        /// </summary>
        /// <param name="kLine"></param>
        /// <returns></returns>
        private bool IsFemaleKLine(KLineInfo kLine)
        {
            // Mirrors the male test; a flat bar closing exactly at the previous close counts as
            // both male and female.
            return kLine.ClosePrice < kLine.OpenPrice || (kLine.ClosePrice == kLine.OpenPrice && kLine.ClosePrice <= kLine.PreClosePrice);
        }

        /// <summary>
        /// 涨跌幅
        /// </summary>
        private double ChangePct(KLineInfo kLine)
        {
            // Body change measured from the open, not the previous close; e.g. open 10 and close
            // 10.5 give 0.05, converted to double by CastTo.
            return ((kLine.ClosePrice - kLine.OpenPrice) / kLine.OpenPrice).CastTo(0.0);
        }

        /// <summary>
        /// 订阅
        /// </summary>
        private void Subscribe()
        {
            // Removing before adding keeps the handler attached once even though RegisterMessages
            // already attached it.
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
            // The subscription covers only the codes in _productItems at the moment of this call.
            QuoteHelper.SubscribeSnapshot(_productItems, this);
        }

        /// <summary>
        /// 取消订阅
        /// </summary>
        private void UnSubscribe()
        {
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            // Cancels for the current _productItems; codes GetHomeTipsInfo already removed were
            // cancelled one by one there.
            QuoteHelper.CancelSubscribeSnapshot(_productItems, this);
        }

        /// <summary>
        /// 订阅消息
        /// </summary>
        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            // Runs on the quote adapter's side and only enqueues, so OnTick's lock and order
            // placement never run on the publisher; snapshots are dropped once the queue is
            // completed.
            if (!_snapshotQueue.IsAddingCompleted)
            {
                _snapshotQueue.Add(snapshot);
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Initialized()
        {
            // Handed to QuoteHelper.GetProductList alongside InitSnapshot; it only writes an
            // error-level log entry.
            LogPlugin.AddLog("商品信息未全部初始化。", HSLogLevel.Error);
        }

        /// <summary>
        /// 开始行情消费
        /// </summary>
        private void StartSnapshotConsume()
        {
            // A queue completed by OnClosed cannot accept items again, so a fresh one is created
            // before the consumer starts.
            if (_snapshotQueue.IsAddingCompleted)
                _snapshotQueue = new BlockingCollection<QuoteSnapshot>();
            // The consumer runs on a task-pool thread and blocks on the queue, so ticks are
            // handled one at a time in arrival order.
            Task.Factory.StartNew(Consume);
        }

        /// <summary>
        /// 行情消费
        /// </summary>
        private void OnTick(QuoteSnapshot snapshot)
        {
            // The whole tick holds _entrustBuyLock, so it cannot interleave with the scan or
            // GetHomeTipsInfo; Entrust takes _entrustAmountLock inside it, so the nesting is
            // always buy lock then amount lock.
            lock (_entrustBuyLock)
            {
                if (!IsMonitoring)
                {
                    return;
                }
                // Ticks outside continuous trading and ticks with a zero last price are ignored
                // before any lookup.
                if (snapshot.TradeStatus != TradeStatus.Continuous)//非连续交易状态
                {
                    return;
                }
                if (snapshot.LastPrice == 0)
                {
                    return;
                }
                var exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(snapshot.MarketCode);
                var key = snapshot.ProdCode + exchangeType;
                // Codes not in the map, never flagged or already removed after trading, are
                // ignored.
                if (!_monitorInfos.ContainsKey(key))
                {
                    return;
                }
                var monitorInfo = _monitorInfos[key];
                var message = string.Format("({0})({1})", snapshot.ProdCode, snapshot.Name);
                // A record still flagged for opening is checked only for its buy breakout; exit
                // rules run only once OpenFlag is false, so a record with both flags is sold only
                // after its buy has been sent.
                if (monitorInfo.OpenFlag)
                {
                    // Each condition compares the last price with the level InitSnapshotInfo
                    // stored, strictly greater, so a price equal to the level does not buy; e.g. a
                    // weekly high of 10.50 and a last price of 10.51 buys under condition 0.
                    if (_parameter.LastPriceCondition == 0)
                    {
                        if (snapshot.LastPrice > monitorInfo.LastWeekKLineHighPrice)
                        {
                            var message1 = string.Format("当前价:{0}>周K线最高价{1}。", snapshot.LastPrice, monitorInfo.LastWeekKLineHighPrice);
                            LogPlugin.AddLog(string.Format("{0}，{1}", message, message1), HSLogLevel.Info);
                            Entrust(monitorInfo, snapshot);//下买单
                        }
                    }
                    else if (_parameter.LastPriceCondition == 1)
                    {
                        if (snapshot.LastPrice > monitorInfo.LastWeekKLineClosePrice)
                        {
                            var message1 = string.Format("当前价:{0}>周K线收盘价{1}。", snapshot.LastPrice, monitorInfo.LastWeekKLineClosePrice);
                            LogPlugin.AddLog(string.Format("{0}，{1}", message, message1), HSLogLevel.Info);
                            Entrust(monitorInfo, snapshot);//下买单
                        }
                    }
                    else if (_parameter.LastPriceCondition == 2)
                    {
                        if (snapshot.LastPrice > monitorInfo.LastDayKLineHighPrice)
                        {
                            var message1 = string.Format("当前价:{0}>日K线最高价{1}。", snapshot.LastPrice, monitorInfo.LastDayKLineHighPrice);
                            LogPlugin.AddLog(string.Format("{0}，{1}", message, message1), HSLogLevel.Info);
                            Entrust(monitorInfo, snapshot);//下买单
                        }
                    }
                    else if (_parameter.LastPriceCondition == 3)
                    {
                        if (snapshot.LastPrice > monitorInfo.LastDaysKLineHighPrice)
                        {
                            // The log text restates the scan parameters; only the price comparison
                            // is evaluated at tick time.
                            var message1 = string.Format("当前价:{0}>{1}天最高价{2}，{3}天最高价最大值>其后{4}天最高价最大值，{5}日成交量小于{6}日平均成交量，{7}天（最低价-最高价）/最高价<=-{8}。",
                                snapshot.LastPrice, _parameter.HighPriceToLastPriceDays, monitorInfo.LastDaysKLineHighPrice, _parameter.HighPriceDaysOne, _parameter.HighPriceDaysTwo, _parameter.BusinessAmountDays,
                                _parameter.AverageBusinessAmountDays, _parameter.Condition3HighToLowDays, _parameter.Condition3HighToLowDownPercent);
                            LogPlugin.AddLog(string.Format("{0}，{1}", message, message1), HSLogLevel.Info);
                            Entrust(monitorInfo, snapshot);//下买单
                        }
                    }
                    else if (_parameter.LastPriceCondition == 4)
                    {
                        if (snapshot.LastPrice > monitorInfo.LastDaysHighPrice)
                        {
                            var message1 = string.Format("日线连续阳线数>={0}，当前价:{1}>{2}天最高价{3}，{4}天最高价最大值>其后{5}天最高价最大值，{6}天（最低价-最高价）/最高价<=-{7}。",
                                _parameter.Condition4DayMaleKlineCount, snapshot.LastPrice, _parameter.Condition4LastToHighDays, monitorInfo.LastDaysHighPrice, _parameter.Condition4HighPriceDaysOne, _parameter.Condition4HighPriceDaysTwo,
                                _parameter.Condition4HighToLowDays, _parameter.Condition4HighToLowDownPercent);
                            LogPlugin.AddLog(string.Format("{0}，{1}", message, message1), HSLogLevel.Info);
                            Entrust(monitorInfo, snapshot);//下买单
                        }
                    }
                }
                else
                {
                    if (monitorInfo.CloseFlag)
                    {
                        #region 止盈止损

                        // Uses the position's average buy price whatever its EnableAmount; e.g.
                        // cost 10 and last 9 give -0.1, selling when PositionLossRate is 0.08, and
                        // last 11.5 gives 0.15, selling when PositionProfitRate is below that.
                        // Each exit rule returns after its sell, so at most one fires per tick.
                        var position = SecuUser.TradeData.GetPositionInfos(o => o.StockCode == monitorInfo.QuoteCode.ProdCode && o.ExchangeType == monitorInfo.ExchangeType).FirstOrDefault();
                        if (position != null && position.AvBuyPrice != 0)
                        {
                            var price = position.AvBuyPrice;
                            var percent = (snapshot.LastPrice.CastTo(0.0) - price) / price;
                            if (percent < -_parameter.PositionLossRate)
                            {
                                var message2 = string.Format("当前价{0}-持仓成本价{1}/持仓成本价{1}={2}<-止损比例{3}。", snapshot.LastPrice, price, percent, _parameter.PositionLossRate);
                                LogPlugin.AddLog(string.Format("{0}，{1}", message, message2), HSLogLevel.Info);
                                EntrustSell(monitorInfo, snapshot);//下卖单
                                return;
                            }
                            else if (percent > _parameter.PositionProfitRate)
                            {
                                var message2 = string.Format("当前价{0}-持仓成本价{1}/持仓成本价{1}={2}>止盈比例{3}。", snapshot.LastPrice, price, percent, _parameter.PositionProfitRate);
                                LogPlugin.AddLog(string.Format("{0}，{1}", message, message2), HSLogLevel.Info);
                                EntrustSell(monitorInfo, snapshot);//下卖单
                                return;
                            }
                        }

                        #endregion

                        #region 大涨阴线

                        // Big-up reversal: the day's high over the previous close must exceed the
                        // board's limit, then that gain minus the current change must reach the
                        // return limit. ChangePct is divided by 100; e.g. previous close 10 and
                        // high 11.2 give 0.12, and ChangePct 2 gives 0.12 - 0.02 = 0.10, selling
                        // at a 0.1 return limit.
                        var percent1 = snapshot.PreClose == 0 ? 0.0 : (double)((snapshot.HighPrice - snapshot.PreClose) / snapshot.PreClose);
                        var maxUp = IsGEM(monitorInfo.QuoteCode) ? _parameter.GEMMaxUpPercent : _parameter.MaxUpPercent;
                        if (percent1.DoubleGreaterThan(maxUp))
                        {
                            var percent2 = percent1 - (double)(snapshot.ChangePct / 100);
                            var maxUpReturn = IsGEM(monitorInfo.QuoteCode) ? _parameter.GEMMaxUpPercentReturn : _parameter.MaxUpPercentReturn;
                            if (percent2.DoubleGreaterThanEquals(maxUpReturn))
                            {
                                var message2 = string.Format("涨幅({0})>大涨幅({1})，跌幅({2})>大涨后跌幅({3})。", percent1, maxUp, percent2, maxUpReturn);
                                LogPlugin.AddLog(string.Format("{0}，{1}", message, message2), HSLogLevel.Info);
                                EntrustSell(monitorInfo, snapshot);//下卖单
                                return;
                            }
                        }
                        // A day loss beyond DownPercent sells; e.g. ChangePct -11 gives 0.11,
                        // above a 0.1 limit.
                        var percent7 = -(double)(snapshot.ChangePct / 100);
                        if (percent7.DoubleGreaterThan(_parameter.DownPercent))
                        {
                            var message2 = string.Format("{0}>{1}。", percent7, _parameter.DownPercent);
                            LogPlugin.AddLog(string.Format("{0}，{1}", message, message2), HSLogLevel.Info);
                            EntrustSell(monitorInfo, snapshot);//下卖单
                            return;
                        }
                        // Drop from today's high; e.g. high 12 and last 10.5 give 0.125, selling
                        // above a 0.1 limit, while a zero high yields 0 and never sells.
                        var percent8 = snapshot.HighPrice == 0 ? 0.0 : (double)((snapshot.HighPrice - snapshot.LastPrice) / snapshot.HighPrice);
                        if (percent8.DoubleGreaterThan(_parameter.DownPercentByHighPrice))
                        {
                            var message2 = string.Format("{0}>{1}。", percent8, _parameter.DownPercentByHighPrice);
                            LogPlugin.AddLog(string.Format("{0}，{1}", message, message2), HSLogLevel.Info);
                            EntrustSell(monitorInfo, snapshot);//下卖单
                            return;
                        }

                        // The stored weekly low is scaled by the rate as a plain factor; e.g. low
                        // 10 and rate 0.2 give 2.0, and a zero rate gives a level no price can
                        // fall below.
                        var lowPrice = monitorInfo.LastWeekKLineLowPrice * _parameter.LastKLineLowPriceRate.CastTo(0M);
                        if (snapshot.LastPrice < lowPrice)
                        {
                            var message2 = string.Format("当前价({0})<上根周K线最低价({1})*{2}%", snapshot.LastPrice, monitorInfo.LastWeekKLineLowPrice, _parameter.LastKLineLowPriceRate);
                            LogPlugin.AddLog(string.Format("{0}，{1}", message, message2), HSLogLevel.Info);
                            EntrustSell(monitorInfo, snapshot);//下卖单
                            return;
                        }

                        // Same scaling with the previous daily low; e.g. daily low 10 and rate 0.1
                        // give 1.0.
                        var dayLowPrice = monitorInfo.LastDayKLineLowPrice * _parameter.LastDayLowPriceRate.CastTo(0M);
                        if (snapshot.LastPrice < dayLowPrice)
                        {
                            var message2 = string.Format("当前价({0})<上根日K线最低价({1})*{2}%", snapshot.LastPrice, monitorInfo.LastDayKLineLowPrice, _parameter.LastDayLowPriceRate);
                            LogPlugin.AddLog(string.Format("{0}，{1}", message, message2), HSLogLevel.Info);
                            EntrustSell(monitorInfo, snapshot);//下卖单
                            return;
                        }

                        // Needs both a price below the scaled weekly close and a previous-week
                        // gain above LastKLineUpPercent; e.g. close 11 at rate 0.95 gives 10.45,
                        // so with a 0.1 gain against a 0.05 limit a last price of 10.40 sells.
                        var weekClosePrice = monitorInfo.LastWeekKLineClosePrice * _parameter.LastKLineClosePriceRate.CastTo(0M);
                        if (snapshot.LastPrice < weekClosePrice && monitorInfo.LastWeekKLineUpPercent.DoubleGreaterThan(_parameter.LastKLineUpPercent))
                        {
                            var message2 = string.Format("{0}>{1}，当前价({2})<上根周K线收盘价({3})*{4}%",
                                monitorInfo.LastWeekKLineUpPercent, _parameter.LastKLineUpPercent, snapshot.LastPrice, monitorInfo.LastWeekKLineClosePrice, _parameter.LastKLineClosePriceRate);
                            LogPlugin.AddLog(string.Format("{0}，{1}", message, message2), HSLogLevel.Info);
                            EntrustSell(monitorInfo, snapshot);//下卖单
                            return;
                        }

                        // Fetches the newest weekly bar without rights adjustment on each tick
                        // that gets this far; the scan's weekly bars used backward adjustment.
                        var kl = QuoteHelper.GetKLineByOffset(monitorInfo.QuoteCode.ProdCode, monitorInfo.QuoteCode.MarketCode, KLinePeriod.Weekly, date: 0, time: -1,
                            count: 1, direction: SearchDirection.Backward, mode: RightRecoveryMode.None).FirstOrDefault();
                        if (kl != null)
                        {
                            // Sells when this week's amount exceeds last week's scaled amount and
                            // its turnover, divided by 100, exceeds CurrKLineTurnoverRatio; e.g.
                            // 1,000,000 at rate 1.5 gives 1,500,000, so 1,600,000 with turnover 8
                            // (0.08) sells at a 0.05 limit.
                            var amount = monitorInfo.LastWeekKLineBusinessVolumn * _parameter.LastKLineBusinessVolumeRate.CastTo(0M);
                            var currKLineTurnoverRatio = kl.TurnoverRatio.CastTo(0.0) / 100;

                            if (kl.Amount > amount && currKLineTurnoverRatio.DoubleGreaterThan(_parameter.CurrKLineTurnoverRatio))
                            {
                                var message2 = string.Format("当前周K线成交额({0})>上根周K线成交额({1})*{2}%，当前周K线换手率{3}%>{4}%", kl.Amount, monitorInfo.LastWeekKLineBusinessVolumn, _parameter.LastKLineBusinessVolumeRate, currKLineTurnoverRatio, _parameter.CurrKLineTurnoverRatio);
                                LogPlugin.AddLog(string.Format("{0}，{1}", message, message2), HSLogLevel.Info);
                                EntrustSell(monitorInfo, snapshot);//下卖单
                                return;
                            }
                            else if (monitorInfo.LastWeekKLinePriceLowest && kl.LowPrice < monitorInfo.LastWeekKLineLowPrice)
                            {
                                var message2 = string.Format("上上根周K线最低价({0})>上根周K线最低价({1})>当前周K线最低价({2})", monitorInfo.PreviousWeekKLineLowPrice, monitorInfo.LastWeekKLineLowPrice, kl.LowPrice);
                                LogPlugin.AddLog(string.Format("{0}，{1}", message, message2), HSLogLevel.Info);
                                // This lower-low rule needs LastWeekKLinePriceLowest set on the
                                // record and this week's low below last week's; being the last
                                // rule, it has no return after the sell.
                                EntrustSell(monitorInfo, snapshot);//下卖单
                            }
                        }

                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// 下买单
        /// </summary>
        /// <param name="monitorInfo">监控信息</param>
        /// <param name="snapshot">行情信息</param>
        private void Entrust(WeekKLineMonitorInfo monitorInfo, QuoteSnapshot snapshot)
        {
            // OpenFlag is cleared first so later ticks for the code skip the buy path while this
            // order is prepared and sent; it is set back only when the reply reports an error.
            monitorInfo.OpenFlag = false;
            try
            {
                var key = monitorInfo.QuoteCode.ProdCode + monitorInfo.ExchangeType;
                var stockType = MarketExchangeTypeHelper.MarketCodeToStockType(monitorInfo.QuoteCode.MarketCode);
                var entrustAmountStep = TradeHelper.GetAmountStep(stockType, monitorInfo.ExchangeType, SecuUser.NodeType, "");
                var entrustAmountMin = TradeHelper.GetAmountMin(stockType, monitorInfo.ExchangeType, SecuUser.NodeType, "");
                // Share count is capped at 100000 for stock type SH and 1000000 otherwise; step
                // and minimum come from TradeHelper for this stock type, exchange and node.
                var entrustAmountMax = stockType == "SH" ? 100000 : 1000000;

                // Limit price is the last price raised by EntrustPriceRateBuy and cut to three
                // decimals through F3 formatting; e.g. last 10.00 and rate 0.01 give 10.1.
                var entrustPrice = double.Parse((snapshot.LastPrice.CastTo(0.0) * (1 + _parameter.EntrustPriceRateBuy)).ToString("F3"));
                var entrustAmount = 0;

                //本次委托金额取基础配置金额与剩余可委托金额中的较小值，不足最小委托数量时不委托。
                lock (_entrustAmountLock)
                {
                    // Committed money across stocks is summed under the lock so reply handling and
                    // entrust refreshes cannot change it mid-calculation; the budget is the
                    // smaller of the remaining allowance and EntrustBalance, e.g. 100000 maximum,
                    // 95000 committed and 10000 per order give 5000.
                    var totalEntrustAmount = _fundEntrustAmount.Values.Sum();
                    var entrustBalance = Math.Min(_parameter.MaxEntrustBalance - totalEntrustAmount, _parameter.EntrustBalance);
                    if (entrustBalance.DoubleLessThanEquals(0))//余额不足
                    {
                        var message = string.Format("已委托金额（{0}）>允许委托的最大金额（{1}），放弃委托。", totalEntrustAmount, _parameter.MaxEntrustBalance);
                        LogPlugin.AddLog(string.Format("({0})({1})，{2}。", snapshot.ProdCode, snapshot.Name, message), HSLogLevel.Info);
                        return;
                    }
                    // Shares are budget over price, truncated, passed to Utility.Round with
                    // RoundType.Floor on the step, then capped; e.g. 5000 / 10.1 gives 495, and a
                    // floor to a step of 100 gives 400. Below the minimum nothing is ordered and
                    // OpenFlag stays false.
                    entrustAmount = Math.Min(Utility.Round((int)(entrustBalance / entrustPrice), entrustAmountStep, RoundType.Floor), entrustAmountMax);
                    if (entrustAmount < entrustAmountMin)//余额不足
                    {
                        var message = string.Format("周K线监控可委托金额{0}不可购股票{1}股，放弃委托。", entrustBalance, entrustPrice);
                        LogPlugin.AddLog(string.Format("({0})({1})，{2}。", snapshot.ProdCode, snapshot.Name, message), HSLogLevel.Info);
                        return;
                    }
                    // The amount is reserved before sending so the next buy already counts it; Add
                    // throws if this key is already reserved, which the outer catch logs while
                    // OpenFlag stays false.
                    _fundEntrustAmount.Add(key, entrustAmount * entrustPrice);
                }

                // The order is sent from a separate task so OnTick releases its lock without
                // waiting for the reply; the reservation change and GetHomeTipsInfo each take
                // their own lock.
                TaskHelper.Run(async () =>
                {
                    try
                    {
                        // EntrustBs '1' marks a buy, the same value InitEntrustData filters on for
                        // committed money.
                        var entrustRequest = new EntrustRequest(SecuUser)
                        {
                            OpEntrustWay = Bribebex.PTrade.Core.TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser),
                            StockCode = monitorInfo.QuoteCode.ProdCode,
                            ExchangeType = monitorInfo.ExchangeType,
                            EntrustPrice = entrustPrice,
                            EntrustAmount = entrustAmount,
                            EntrustBs = '1',
                            PtEntrustSrc = TradeMenuId,
                            OpStation = GetOpStation(SecuUser),
                        };

                        var reply = await _entrustService.Entrust(entrustRequest);
                        if (reply.HasError)
                        {
                            lock (_entrustAmountLock)
                            {
                                // A rejected order releases its reservation and re-arms OpenFlag,
                                // so the next tick above the level tries again.
                                _fundEntrustAmount.Remove(key);
                            }
                            LogPlugin.AddLog(string.Format("({0})({1})，买入失败（{2}）。",
                                snapshot.ProdCode, snapshot.Name, reply.ErrorInfo), HSLogLevel.Error);
                            monitorInfo.OpenFlag = true;//委托失败允许继续监控买入条件
                        }
                        else
                        {
                            // On success the record is tipped as a buy; with OpenFlag already
                            // false it leaves monitoring unless CloseFlag is also set.
                            GetHomeTipsInfo(monitorInfo, true);
                            LogPlugin.AddLog(string.Format("({0})({1})，买入（{2}）。",
                                snapshot.ProdCode, snapshot.Name, GetEntrustNoView(reply.Response.EntrustNo)), HSLogLevel.Info);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception here is only logged; the reservation and the cleared
                        // OpenFlag stay as they are.
                        LogPlugin.AddLog(string.Format("({0})({1})，买入出错（{2}）。", snapshot.ProdCode, snapshot.Name, ex.Message), HSLogLevel.Error);
                    }
                });
            }
            catch (Exception ex)
            {
                LogPlugin.AddLog(string.Format("({0})({1})，买入出错（{2}）。", snapshot.ProdCode, snapshot.Name, ex.Message), HSLogLevel.Error);
            }
        }

        /// <summary>
        /// 下卖单
        /// </summary>
        /// <param name="monitorInfo">监控信息</param>
        /// <param name="snapshot">行情信息</param>
        private void EntrustSell(WeekKLineMonitorInfo monitorInfo, QuoteSnapshot snapshot)
        {
            // CloseFlag is cleared up front so no further exit rule fires for this code; the
            // position is read again inside the task rather than reusing OnTick's lookup.
            monitorInfo.CloseFlag = false;
            TaskHelper.Run(async () =>
            {
                try
                {
                    var position = SecuUser.TradeData.GetPositionInfos(o => o.StockCode == monitorInfo.QuoteCode.ProdCode && o.ExchangeType == monitorInfo.ExchangeType).FirstOrDefault();
                    // With nothing sellable the record gets no tip or new Status because isInit is
                    // false, but GetHomeTipsInfo still stops monitoring it when OpenFlag is also
                    // false.
                    if (position == null || position.EnableAmount == 0)//判断是否有仓位
                    {
                        GetHomeTipsInfo(monitorInfo, false, false);
                        LogPlugin.AddLog(string.Format("({0})({1})，没有仓位，不卖出。", snapshot.ProdCode, snapshot.Name), HSLogLevel.Info);
                        return;
                    }

                    // Sell price is the last price lowered by EntrustPriceRateSell to three
                    // decimals, e.g. last 10.00 at 0.02 gives 9.8; the whole sellable amount is
                    // sent, up to the same SH-or-other cap used for buys.
                    var entrustPrice = double.Parse((snapshot.LastPrice.CastTo(0.0) * (1 - _parameter.EntrustPriceRateSell)).ToString("F3"));
                    var stockType = MarketExchangeTypeHelper.MarketCodeToStockType(monitorInfo.QuoteCode.MarketCode);
                    var amountMax = stockType == "SH" ? 100000 : 1000000;
                    var entrustAmount = Math.Min(position.EnableAmount, amountMax);

                    var entrustRequest = new EntrustRequest(SecuUser)
                    {
                        OpEntrustWay = Bribebex.PTrade.Core.TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser),
                        StockCode = monitorInfo.QuoteCode.ProdCode,
                        ExchangeType = monitorInfo.ExchangeType,
                        EntrustPrice = entrustPrice,
                        EntrustAmount = entrustAmount,
                        EntrustBs = '2',
                        PtEntrustSrc = TradeMenuId,
                        OpStation = GetOpStation(SecuUser),
                    };
                    var reply = await _entrustService.Entrust(entrustRequest);
                    if (reply.HasError)
                    {
                        LogPlugin.AddLog(string.Format("({0})({1})，卖出失败（{2}）。", snapshot.ProdCode, snapshot.Name, reply.ErrorInfo), HSLogLevel.Error);
                        // A rejected sell re-arms CloseFlag so the exit rules are checked again on
                        // the next tick.
                        monitorInfo.CloseFlag = true;//委托失败，继续监控下单条件
                    }
                    else
                    {
                        GetHomeTipsInfo(monitorInfo, false);
                        LogPlugin.AddLog(string.Format("({0})({1})，卖出（{2}）。", snapshot.ProdCode, snapshot.Name, GetEntrustNoView(reply.Response.EntrustNo)), HSLogLevel.Info);
                    }
                }
                catch (Exception ex)
                {
                    LogPlugin.AddLog(string.Format("({0})({1})，卖出出错（{2}）。", snapshot.ProdCode, snapshot.Name, ex.Message), HSLogLevel.Error);
                }
            });
        }

        /// <summary>
        /// 消费行情
        /// </summary>
        private void Consume()
        {
            // Blocks until items arrive and ends after CompleteAdding once the queue is empty; a
            // failing tick is logged and the loop carries on.
            foreach (var quote in _snapshotQueue.GetConsumingEnumerable())
            {
                try
                {
                    OnTick(quote);
                }
                catch (Exception ex)
                {
                    LogPlugin.AddLog(string.Format("({0})({1})，行情消费出错（{2}）。", quote.ProdCode, quote.Name, ex.Message), HSLogLevel.Error);
                }
            }
        }

        /// <summary>
        /// 获取提示信息
        /// </summary>
        /// <param name="isMale">男线（买入）</param>
        /// <param name="isInit">是否初始化（放入列表中）</param>
        private void GetHomeTipsInfo(WeekKLineMonitorInfo monitorInfo, bool isMale, bool isInit = true)
        {
            // With isInit the record joins _homeInfos once and its Status moves from 0 to 1 on a
            // buy or 0 to 2 on a sell; any later tip on a non-zero Status sets 3, which
            // InitSnapshotInfo skips.
            lock (_entrustBuyLock)
            {
                if (isInit)
                {
                    if (!_homeInfos.Contains(monitorInfo))
                    {
                        _homeInfos.Add(monitorInfo);
                    }
                    if (isMale)
                    {
                        monitorInfo.Status = monitorInfo.Status == 0 ? 1 : 3;
                    }
                    else
                    {
                        monitorInfo.Status = monitorInfo.Status == 0 ? 2 : 3;
                    }
                }
                // Once neither flag is set, the code leaves the map and the list and its snapshot
                // subscription is cancelled, so OnTick no longer sees it.
                if (!monitorInfo.CloseFlag && !monitorInfo.OpenFlag)
                {
                    var key = monitorInfo.QuoteCode.ProdCode + monitorInfo.ExchangeType;
                    _monitorInfos.Remove(key);
                    _productItems.Remove(monitorInfo.QuoteCode);
                    QuoteHelper.CancelSubscribeSnapshot(monitorInfo.QuoteCode.ProdCode, monitorInfo.QuoteCode.MarketCode, this);
                }
            }
        }

        /// <summary>
        /// 保存提示数据
        /// </summary>
        private void SaveOptionData()
        {
            // Tips are stored under a key formatted with the fund account, so each account keeps
            // its own list.
            DataHelper.SaveUserToolJsonData(string.Format(ConfigKeys.USER_TOOL_KEY, SecuUser.FundAccount), _homeInfos);
        }

        /// <summary>
        /// 初始化自选数据
        /// </summary>
        private void InitOptionData()
        {
            // Loads the same account-keyed list; when nothing is stored the current list, empty at
            // first, is kept.
            var dataList = DataHelper.LoadUserToolJsonData<List<WeekKLineMonitorInfo>>(string.Format(ConfigKeys.USER_TOOL_KEY, SecuUser.FundAccount));
            if (dataList != null)
            {
                _homeInfos = dataList;
            }
        }

        /// <summary>
        /// 初始化委托数据
        /// </summary>
        private void InitEntrustData()
        {
            // Only exchange types 1, 2, 3 and 8 are kept; all of them go to the grid, but only
            // buys ('1') feed committed money.
            var entrustInfos = _entrustService.GetEntrustInfos(o => new string[] { "1", "2", "3", "8" }.Contains(o.ExchangeType), true);
            EntrustInfos = new ObservableCollection<EntrustQryResponse>(entrustInfos);
            var entrustInfos2 = entrustInfos.Where(o => o.EntrustBS == '1').ToList();
            //获取币种委托金额
            GetFundEntrustAmount(entrustInfos2);
        }

        /// <summary>
        /// 获取币种委托金额
        /// </summary>
        /// <param name="entrustInfos"></param>
        private void GetFundEntrustAmount(List<EntrustQryResponse> entrustInfos)
        {
            lock (_entrustAmountLock)
            {
                // The grouping key matches Entrust's reservation key, so the broker's figure
                // replaces a reservation; e.g. 300 shares still working at 10 plus 2000 already
                // dealt give 5000. A zero total removes the key, and keys missing from the query
                // keep their value.
                foreach (var group in entrustInfos.GroupBy(o => o.StockCode + o.ExchangeType))
                {
                    var key = group.Key;
                    var entrustAmount = group.Sum(entrustInfo => entrustInfo.EntrustingAmount * entrustInfo.EntrustPrice + entrustInfo.BusinessBalance);
                    if (_fundEntrustAmount.ContainsKey(key))
                    {
                        if (entrustAmount.DoubleEquals(0))
                        {
                            _fundEntrustAmount.Remove(key);
                        }
                        else
                        {
                            _fundEntrustAmount[key] = entrustAmount;
                        }
                    }
                    else
                    {
                        if (!entrustAmount.DoubleEquals(0))
                        {
                            _fundEntrustAmount.Add(key, entrustAmount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 初始化成交数据
        /// </summary>
        private void InitDealData()
        {
            // Uses the same exchange-type filter as entrusts; the grid receives a new collection
            // on every reload.
            var dealInfos = _entrustService.GetDealInfos(o => new string[] { "1", "2", "3", "8" }.Contains(o.ExchangeType), true);
            DealInfos = new ObservableCollection<DealQryResponse>(dealInfos);
        }
    }
}
