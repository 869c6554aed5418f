using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;
using Timer = System.Timers.Timer;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class NewETFTrendViewModel
    {
        // 交易类型（CashComponentEntrustAmountValidation、ETFComponentEntrustAmountValidation 发送和比较）：
        // 成分股部分买、卖一篮，ETF 部分买入、赎回、卖出，即 NewETFTradeKJCommand 所分的交易类型
        private const string TradeType_BuyBasket = TradeTypeConst.ETO_BUY;
        private const string TradeType_SellBasket = TradeTypeConst.ETO_SELL;
        private const string TradeType_MarketBasket = TradeTypeConst.ETFE_BUY;
        private const string TradeType_Redemption = TradeTypeConst.SALE_ETF_RDM;
        private const string TradeType_SellOut = TradeTypeConst.ETFE_SELL;

        // 交易数据有变化，SaveTradeInfo 据此保存
        private bool isTradeDataChanged;
        // 自动撤单先撤单、再补单的交替标志
        private bool isWithdrawTurn;
        // 自动撤单、申购查询的计时（秒）
        private int autoWithdrawTickCount;
        private int queryTimeSectionTickCount;
        // 是否刷新套利监控（设置 IsAutoFreshTrendMonitor）
        private bool isAutoFreshTrendMonitor;
        // 已关闭，委托队列不再处理
        private bool isClosed;
        // 当日套利监控已触发
        private bool isMonitorTriggered;
        private bool isPageLoaded;
        private bool isPageBusy;

        // 定时器（InitTimer 创建）：行情计算、委托检查、申购查询、单笔委托刷新
        private Timer tickTimer;
        private Timer dealCheckTimer;
        private Timer queryTimeSectionTimer;
        private Timer singleEntrustTimer;
        private Timer redeemAmountTimer;

        /// <summary>
        /// 成分股列表
        /// </summary>
        public ObservableCollection<ETFTrendComponentCodeInfo> ComponentCodeInfos
        {
            get { return GetValue(() => ComponentCodeInfos); }
            set { SetValue(() => ComponentCodeInfos, value); }
        }

        /// <summary>
        /// 创建定时器并按保存的交易数据初始化交易
        /// </summary>
        private void InitOriginData()
        {
            InitTimer();
            InitTradeCollection();
            InitTradeProcessCollection();
        }

        /// <summary>
        /// 启动委托、行情两个处理队列，并加载 ETF 代码
        /// </summary>
        private void InitMiscellaneousData()
        {
            Task.Factory.StartNew(HandleTradeDataAsync, TaskCreationOptions.LongRunning);
            Task.Factory.StartNew(UpdateCodeData, TaskCreationOptions.LongRunning);
            IsReady = false;
            Task.Run(QueryETFCodeInfosAsync).ContinueWith(OnResumeCompleted);
        }

        /// <summary>
        /// 退订消息：停止定时器和撤单回调（关闭后委托队列不再处理，见 isClosed）
        /// </summary>
        private void UnSubscribeMessages()
        {
            UfxCallback.OnErrorResponse -= AutoEntrustManage_AutoWithdrawEvent;
            StopTimer();
        }

        /// <summary>
        /// 所选交易的委托有更新：刷新其委托列表
        /// </summary>
        private void SingleEntrustTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            singleEntrustTimer.Stop();
            if (!IsNewTrade)
            {
                RefreshEntrustNoCollection(SelectProcessTradeNo, false);
            }
        }

        /// <summary>
        /// 按委托状态筛选所选交易的委托
        /// </summary>
        private void OnEntrustStatusChanged(string entrustStatus)
        {
            SelectedEntrustStatus = entrustStatus;
            RefreshEntrustNoCollection(SelectProcessTradeNo);
        }

        /// <summary>
        /// 撤销勾选的委托后重新下单
        /// </summary>
        private void WithdrawAndRebuilt()
        {
            WithdrawSelectedEntrusts();
            RecoverSelectedProcess(null);
        }

        /// <summary>
        /// 按交易号下单：交易号不是数字时（新交易传入的是所选交易类型的键）按新交易下单
        /// </summary>
        private void PTradeTrading(string tradeNoKey, string tradeType, bool isShowTips)
        {
            NewETFTradeKJCommand(int.TryParse(tradeNoKey, out _) ? tradeNoKey : "-1", tradeType, isShowTips);
        }

        /// <summary>
        /// 卖出 ETF
        /// </summary>
        private void SellETF()
        {
            if (string.IsNullOrEmpty(SelectedETFCodeInfo.FundCode) || !IsTradeChannelConnected())
            {
                return;
            }
            PTradeTrading(IsNewTrade ? TradeTypeSelected.TradeNoKey : SelectProcessTradeNo.ToString(), TradeTypeConst.ETFE_SELL, true);
        }

        /// <summary>
        /// 交易通道（证券账户）可用
        /// </summary>
        private bool IsTradeChannelConnected()
        {
            return SecuUser != null && SecuUser.TradeData != null;
        }

        /// <summary>
        /// 按交易原交易类型重新下单
        /// </summary>
        private void RecoverSingleETFEntrust(int tradeNo, bool isShowTips)
        {
            if (TradeNoInfosDictionary.TryGetValue(tradeNo, out var tradeInfo))
            {
                PTradeTrading(tradeNo.ToString(), tradeInfo.ProcessInfo.TradeType, isShowTips);
            }
        }

        /// <summary>
        /// 所选交易为本界面的交易记录
        /// </summary>
        private bool IsNewTradeETFTradeInfo()
        {
            return TradeNoInfosDictionary.ContainsKey(SelectProcessTradeNo);
        }

        /// <summary>
        /// 交易方向：买入、认购、申购为买入，其余为卖出（交易类型与 GetProcessCompletedCount 同）
        /// </summary>
        private string GetDirection(string tradeType)
        {
            return tradeType == "买入" || tradeType == "认购" || tradeType == "申购" ? "买入" : "卖出";
        }

        /// <summary>
        /// 交易状态：同类型的已有交易保持其状态，新交易从成分股或 ETF 的初始步骤开始
        /// </summary>
        private string GetTradeStatus(int tradeNo, string tradeType)
        {
            if (TradeNoInfosDictionary.TryGetValue(tradeNo, out var tradeInfo) && tradeInfo.ProcessInfo.TradeType == tradeType)
            {
                return tradeInfo.ProcessInfo.Status;
            }
            bool etfFirst = tradeType == TradeTypeConst.ETR || tradeType == TradeTypeConst.DISCOUNT_ARBITRAGE
                || tradeType == TradeTypeConst.ETFE_BUY || tradeType == TradeTypeConst.ETFE_SELL;
            return etfFirst ? ETFTradeUIStatus.ETF_INIT : ETFTradeUIStatus.INIT;
        }

        /// <summary>
        /// 委托笔数：ETF 买卖为 1，其余为勾选且有委托数量的成分股数
        /// </summary>
        private int GetHadEntrustCount(int tradeNo, string tradeType)
        {
            if (tradeType == TradeTypeConst.ETFE_BUY || tradeType == TradeTypeConst.ETFE_SELL)
            {
                return 1;
            }
            var components = TradeNoInfosDictionary.TryGetValue(tradeNo, out var tradeInfo) ? tradeInfo.ComponentCodesDictionary : ETFComponentCodesDictionary;
            return components.Values.Count(c => c.IsChecked && c.EntrustAmount > 0);
        }

        /// <summary>
        /// 成分股委托是否因涨跌停被排除（按买卖方向的排除涨停、跌停设置）
        /// </summary>
        private ETFBatchEntrustExceptInfo ExceptComparedTradeEntrustForBasketBuy(char entrustBs, ETFTrendComponentCodeInfo component)
        {
            var exceptInfo = new ETFBatchEntrustExceptInfo();
            var snapshot = component.Snapshot;
            if (snapshot == null || snapshot.LastPrice == 0)
            {
                return exceptInfo;
            }
            bool atUp = snapshot.UpPrice > 0 && snapshot.LastPrice >= snapshot.UpPrice;
            bool atDown = snapshot.DownPrice > 0 && snapshot.LastPrice <= snapshot.DownPrice;
            bool exceptUp = entrustBs == '1' ? ExceptBuyUpCode : ExceptSellUpCode;
            bool exceptDown = entrustBs == '1' ? ExceptBuyDownCode : ExceptSellDownCode;
            if ((atUp && exceptUp) || (atDown && exceptDown))
            {
                exceptInfo.IsNeedExcept = true;
                exceptInfo.ExceptInfo = string.Format("{0} {1}", component.ComponentCode, atUp ? "涨停" : "跌停");
            }
            return exceptInfo;
        }

        /// <summary>
        /// 成分股列的控件是否显示：进度列有委托数量时、替代列可现金替代时、持仓列有可用数量时
        /// </summary>
        private bool GetETFTrendComponentCodeControlVisibility(ETFTrendComponentCodeInfo componentCodeInfo, string column)
        {
            switch (column)
            {
                case "ScheduleColumn":
                    return componentCodeInfo.CalculateEntrustAmount > 0;
                case "ReplaceColumn":
                    return componentCodeInfo.ReplaceFlag == '1';
                case "PositionColumn":
                    return componentCodeInfo.EnableAmount > 0;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 操作按钮随界面是否忙碌可用（IsReady）
        /// </summary>
        private void CalculateOperationButton(bool isBusy)
        {
            IsReady = !isBusy;
        }

        /// <summary>
        /// 申购/赎回完成后，所选交易显示其状态
        /// </summary>
        private void ETFPurchaseAndRedeemTip(int tradeNo, string tradeType, bool isDisplayTip)
        {
            if (isDisplayTip && tradeNo == SelectProcessTradeNo && TradeNoInfosDictionary.TryGetValue(tradeNo, out var tradeInfo))
            {
                ProcessTipInfo = string.Format("{0} {1}", tradeType, tradeInfo.ProcessInfo.Status);
            }
        }

        private void ETFRedeemTip(int tradeNo, string tradeType, bool isDisplayTip)
        {
            ETFPurchaseAndRedeemTip(tradeNo, tradeType, isDisplayTip);
        }
    }
}
