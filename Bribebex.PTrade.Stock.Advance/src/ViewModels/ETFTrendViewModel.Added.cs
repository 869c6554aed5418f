using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Microsoft.Win32;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFTrendViewModel
    {
        /// <summary>
        /// 买篮子按钮在卖篮子之上（交换买、卖篮子按钮时切换）
        /// </summary>
        public bool SellBasketIsTop
        {
            get { return GetValue(() => SellBasketIsTop); }
            set { SetValue(() => SellBasketIsTop, value); }
        }

        /// <summary>
        /// 卖 ETF 按钮在买 ETF 之上
        /// </summary>
        public bool BuyETFAndRedeemIsTop
        {
            get { return GetValue(() => BuyETFAndRedeemIsTop); }
            set { SetValue(() => BuyETFAndRedeemIsTop, value); }
        }

        /// <summary>
        /// 所选流程号（ProcessStatus 保存所选流程号的文本）
        /// </summary>
        private int CurrentTradeNo
        {
            get { return int.TryParse(ProcessStatus, out int tradeNo) ? tradeNo : 0; }
        }

        #region 打开与消息

        /// <summary>
        /// 读取 PreInitMessageFunc 保存的流程
        /// </summary>
        private Task InitCacheETFTrendInfo()
        {
            ETFTrendViewModels = DataHelper.LoadUserJsonData<Dictionary<int, ETFTrendInfo>>(string.Format(@"Data\ETFProcess-{0}-{1}.json", SecuUser.FundAccount, SecuUser.InitDate))
                ?? new Dictionary<int, ETFTrendInfo>();
            ProcessInfos = new ObservableCollection<ETFProcessInfo>(ETFTrendViewModels.Values.Select(t => t.ETFProcessInfo).Where(p => p != null));
            return Task.CompletedTask;
        }

        private async void OnPostInit(PostInitMessage message)
        {
            await InitCacheETFTrendInfo();
            await LoadETFCommandsInfo();
        }

        private void OnEntrustErrorResponse(int errorNo, string errorInfo, int functionNo, int requestId)
        {
            if (ETFBatchEntrustInfoDict.ContainsKey(requestId))
            {
                TipContent = errorInfo;
            }
        }

        #endregion

        #region 命令

        private void OnETFAutoPurchaseRequested()
        {
            AutoComposePurchase(CurrentTradeNo, CONST.ETFProcessTradeType.AutoPurchase, false);
        }

        private void OnEtfAutoRedeemRequested()
        {
            AutoComposeRedemption(CurrentTradeNo, CONST.ETFProcessTradeType.AutoRedeem, false);
        }

        private void OnBuyBasketAndPurchaseRequested()
        {
            BuyBasketAndPurchase(CurrentTradeNo, CONST.ETFProcessTradeType.BuyBasketAndPurchase, false);
        }

        private void OnBuyETFAndRedeemRequested()
        {
            BuyETFAndRedeem(CurrentTradeNo, CONST.ETFProcessTradeType.BuyETFAndRedeem, false);
        }

        private void OnBuyBasketRequested()
        {
            BatchEntrustWhole(CurrentTradeNo, ApplicationConst.BuyBasket, '1', false);
        }

        private void OnSellBasketRequested()
        {
            BatchEntrustWhole(CurrentTradeNo, ApplicationConst.SaleBasket, '2', false);
        }

        private void OnBuyEtfRequested()
        {
            BatchEntrustETF(CurrentTradeNo, ApplicationConst.BuyETF, '1', false);
        }

        private void OnSellEtfRequested()
        {
            BatchEntrustETF(CurrentTradeNo, ApplicationConst.SaleETF, '2', false);
        }

        private void OnPurchaseRequested()
        {
            ETFSwap(CurrentTradeNo, ApplicationConst.BuyWholeByPurchase);
        }

        private void OnRedeemRequested()
        {
            ETFSwapRedemption(CurrentTradeNo, ApplicationConst.AutoRedeem);
        }

        private void OnEtfWithdrawRequested()
        {
            WithdrawCheckedEntrusts();
        }

        private void OnWithdrawEntrustRequested()
        {
            WithdrawCheckedEntrusts();
        }

        private void OnWithdrawAndRebuiltRequested()
        {
            WithdrawCheckedEntrusts();
            OnRedeltEntrustRequested();
        }

        /// <summary>
        /// 按所选流程的交易类型重新批量委托
        /// </summary>
        private void OnRedeltEntrustRequested()
        {
            if (ETFTrendViewModels != null && ETFTrendViewModels.TryGetValue(CurrentTradeNo, out ETFTrendInfo trendInfo) && trendInfo.ETFProcessInfo != null)
            {
                string tradeType = trendInfo.ETFProcessInfo.TradeType;
                BatchEntrustWhole(CurrentTradeNo, tradeType, tradeType == ApplicationConst.SaleBasket ? '2' : '1', true);
            }
        }

        /// <summary>
        /// 自动操作停止：按钮恢复为可操作，isSave 时保存流程
        /// </summary>
        private void OnSaveProfileRequested(string tradeNo, string tradeType, bool isSave = true)
        {
            if (tradeType == CONST.ETFProcessTradeType.AutoPurchase)
            {
                AutoPurchaseButtonContent = CONST.ETFProcessStatus.Operate;
            }
            else if (tradeType == CONST.ETFProcessTradeType.AutoRedeem)
            {
                AutoRedeemButtonContent = CONST.ETFProcessStatus.Operate;
            }
            else if (tradeType == CONST.ETFProcessTradeType.BuyBasketAndPurchase)
            {
                BuyBasketAndPurchaseButtonContent = CONST.ETFProcessStatus.Operate;
            }
            else if (tradeType == CONST.ETFProcessTradeType.BuyETFAndRedeem)
            {
                BuyETFAndRedeemButtonContent = CONST.ETFProcessStatus.Operate;
            }
            if (isSave && ETFTrendViewModels != null)
            {
                DataHelper.SaveUserJsonData(string.Format(@"Data\ETFProcess-{0}-{1}.json", SecuUser.FundAccount, SecuUser.InitDate), ETFTrendViewModels);
            }
        }

        private void OnDeleteProccessRequested()
        {
            ClearFinishedProcesses();
        }

        /// <summary>
        /// 显示所选流程的成分股和委托
        /// </summary>
        private void OnShowProcess()
        {
            if (ETFTrendViewModels != null && ETFTrendViewModels.ContainsKey(CurrentTradeNo))
            {
                GetComponent(CurrentTradeNo);
                GetEntrusts();
            }
        }

        private void OnSetting(bool isTradeUnFinished)
        {
            WindowManager.ShowDialog(new ETFTrendSettingViewModel());
        }

        private void OnCheckedPositionRequested(bool isPosition)
        {
            foreach (ETFComponentInfo componentInfo in ComponentInfos)
            {
                SetIsPosition(componentInfo, isPosition);
            }
        }

        #endregion

        #region 刷新

        /// <summary>
        /// 刷新所选流程成分股的持仓和 ETF 可用数量
        /// </summary>
        private void GetPosition(bool isTradeUnFinished)
        {
            UpdateComponentPositions(ProcessStatus);
            GetETFEnableAmount(ProcessStatus);
        }

        /// <summary>
        /// 所选流程的委托
        /// </summary>
        private void GetEntrusts()
        {
            if (ETFTrendViewModels != null && ETFTrendViewModels.TryGetValue(CurrentTradeNo, out ETFTrendInfo trendInfo) && trendInfo.EntrustInfos != null)
            {
                EntrustInfos = new ObservableCollection<EntrustQryResponse>(trendInfo.EntrustInfos);
            }
        }

        /// <summary>
        /// 按 ETF 代码查询成分股，列为当前成分股
        /// </summary>
        private async void GetETFCode(string fundCode, string exchangeType)
        {
            if (!etfCodeInfoDict.TryGetValue(fundCode, out ETFCodeQryResponse etfCode))
            {
                return;
            }
            Reply<ETFComponentQryResponse> reply = await QueryETFComponent(etfCode.StockCode, exchangeType);
            if (reply.HasError)
            {
                TipContent = reply.ErrorInfo;
                return;
            }
            ComponentInfos = new ObservableCollection<ETFComponentInfo>(reply.Result.Select(c => new ETFComponentInfo
            {
                ComponentCode = c.ComponentCode,
                ComponentName = c.ComponentName,
                ComponentMarket = c.ComponentMarket,
                ReplaceFlag = c.ReplaceFlag,
                ReplaceRatio = c.ReplaceRatio,
                ReplaceBalance = c.ReplaceBalance,
                ComponentUnit = c.ComponentAmount,
                ComponentEntrustNos = new List<string>()
            }));
        }

        /// <summary>
        /// 按成分股行情重算其买卖盘口价（股票价格类型）
        /// </summary>
        private void RepriceComponent(ETFComponentInfo componentInfo)
        {
            QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(componentInfo.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(componentInfo.ComponentMarket).FirstOrDefault());
            if (snapshot != null)
            {
                service = service ?? new ETFArbitageService();
                componentInfo.BuyHandicapPrice = service.GetComponentCodeHandicapPrice(componentInfo, snapshot, '1', StockPriceType);
                componentInfo.SellHandicapPrice = service.GetComponentCodeHandicapPrice(componentInfo, snapshot, '2', StockPriceType);
            }
        }

        private void ETFBuyPriceSelectionChanged(string priceLevel)
        {
            ETFPrice = GetETFLevelPrice(priceLevel);
        }

        private void ETFSellPriceSelectionChanged(string priceLevel)
        {
            ETFPrice = GetETFLevelPrice(priceLevel);
        }

        /// <summary>
        /// 所选 ETF 在该档位的价格
        /// </summary>
        private double GetETFLevelPrice(string priceLevel)
        {
            if (currentETFCodeInfo == null)
            {
                return ETFPrice;
            }
            QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(currentETFCodeInfo.FundCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(currentETFCodeInfo.ExchangeType).FirstOrDefault());
            service = service ?? new ETFArbitageService();
            return snapshot == null ? ETFPrice : service.GetHandicapInfo(snapshot, priceLevel).HandicapPrice;
        }

        private void OnCheckUnFinished()
        {
            GetPosition(IsTradeUnFinished);
        }

        private void OnComponentUnFinished()
        {
            GetPosition(IsTradeUnFinished);
        }

        private void OnProcessCheckedAll()
        {
            foreach (ETFProcessInfo processInfo in ProcessInfos)
            {
                processInfo.IsChecked = IsProcessCheckedAll;
            }
        }

        private void OnComponentCheckedAll()
        {
            foreach (ETFComponentInfo componentInfo in ComponentInfos)
            {
                componentInfo.IsChecked = IsComponentCheckedAll;
            }
        }

        #endregion

        #region 委托

        /// <summary>
        /// 撤销勾选的可撤委托
        /// </summary>
        private void WithdrawCheckedEntrusts()
        {
            foreach (EntrustQryResponse entrust in EntrustInfos.Where(e => e.IsChecked && e.CanCancel).ToList())
            {
                WithdrawAsync(new WithdrawRequest(SecuUser) { EntrustNo = entrust.EntrustNo, ExchangeType = entrust.ExchangeType, PtEntrustSrc = TradeMenuId }, RequestId.New());
            }
        }

        /// <summary>
        /// 市价委托的委托属性（按交易所；无文件给出取值）
        /// </summary>
        private string ProcessingTypeDefaultByExchangeType(string exchangeType)
        {
            return "{ETFTrend:MarketEntrustProp:" + exchangeType + "}";
        }

        /// <summary>
        /// 流程方向：买篮子、买 ETF、申购类为买入，其余为卖出
        /// </summary>
        private string GetProcessDirection(string tradeType)
        {
            bool isBuy = tradeType == ApplicationConst.BuyBasket || tradeType == ApplicationConst.BuyETF || tradeType == ApplicationConst.BuyETFAndRedeem
                || tradeType == ApplicationConst.BuyWholeByPurchase || tradeType == ApplicationConst.AutoPurchase;
            return isBuy ? "买入" : "卖出";
        }

        /// <summary>
        /// 流程初始步骤：申购类从申购开始，其余从赎回开始
        /// </summary>
        private string GetProcessStatus(string tradeType)
        {
            return GetProcessDirection(tradeType) == "买入" ? Constant.STATUS_SUB : Constant.STATUS_RED;
        }

        /// <summary>
        /// 流程委托笔数：篮子类为有委托数量的成分股数，ETF 类为 1
        /// </summary>
        private int GetProcessEntrustCount(string tradeType)
        {
            if (tradeType == ApplicationConst.BuyETF || tradeType == ApplicationConst.SaleETF)
            {
                return 1;
            }
            return ComponentInfos == null ? 0 : ComponentInfos.Count(c => c.EntrustAmount > 0);
        }

        /// <summary>
        /// 流程的买卖成交金额（按其委托重算）
        /// </summary>
        private void UpdateETFProcessInfoAmount(int tradeNo)
        {
            if (ETFTrendViewModels.TryGetValue(tradeNo, out ETFTrendInfo trendInfo) && trendInfo.EntrustInfos != null)
            {
                trendInfo.ETFProcessInfo.BuyBalance = trendInfo.EntrustInfos.Where(e => e.EntrustBS == '1').Sum(e => e.BusinessBalance);
                trendInfo.ETFProcessInfo.SellBalance = trendInfo.EntrustInfos.Where(e => e.EntrustBS == '2').Sum(e => e.BusinessBalance);
            }
        }

        private void UpdateETFProcessInfoSuscribeAndPurchaseStatus(int tradeNo, EntrustQryResponse entrust)
        {
            UpdateETFProcessEntrust(tradeNo, entrust);
        }

        private void UpdateETFProcessInfoRedeemStatus(int tradeNo, EntrustQryResponse entrust)
        {
            UpdateETFProcessEntrust(tradeNo, entrust);
        }

        private void UpdateETFProcessInfoStandardStatus(int tradeNo, EntrustQryResponse entrust)
        {
            UpdateETFProcessEntrust(tradeNo, entrust);
        }

        /// <summary>
        /// 委托记入流程，已成笔数为完成数
        /// </summary>
        private void UpdateETFProcessEntrust(int tradeNo, EntrustQryResponse entrust)
        {
            ETFTrendInfo trendInfo = ETFTrendViewModels[tradeNo];
            if (trendInfo.EntrustInfos == null)
            {
                trendInfo.EntrustInfos = new List<EntrustQryResponse>();
            }
            UpdateEntrustInfos(trendInfo.EntrustInfos, entrust);
            trendInfo.ETFProcessInfo.CompleteCount = trendInfo.EntrustInfos.Count(e => e.EntrustStatus == Constant.DICT_ENTRUST_STATUS_8);
        }

        #endregion
    }

    /// <summary>
    /// 应用设置保存在注册表（ETF 趋势的篮子与价格参数）
    /// </summary>
    internal static class AppRegHelper
    {
        private const string KeyPath = @"Software\Bribebex\PTrade\ETFTrend";

        internal static void SetRegistryValue(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key?.SetValue(name, value ?? string.Empty);
            }
        }
    }
}

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// 单笔委托窗口：列出 ETF 趋势的委托
    /// </summary>
    public class SingleEntrustView : System.Windows.Window
    {
        public SingleEntrustView()
        {
            Title = "单笔委托";
            Width = 800;
            Height = 400;
            var grid = new DataGrid { IsReadOnly = true };
            grid.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, new Binding(nameof(ViewModels.SingleEntrustViewModel.EntrustInfos)));
            Content = grid;
        }
    }
}

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 单笔委托窗口的数据
    /// </summary>
    public class SingleEntrustViewModel : BindableBase
    {
        public ObservableCollection<EntrustQryResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }
    }
}
