/*
 * Backs the ETF trend trading screen as a partial view model. It holds bindable properties stored
 * through GetValue/SetValue and a lifecycle that attaches and detaches the quote and entrust
 * feeds. It also saves settings per fund account and shows a confirmation dialog for single
 * entrusts. OnOpened subscribes to entrust update messages, error responses and the quote adapter,
 * and QuoteAdapter_OnPublished only queues each incoming snapshot into SnapshotCollection.
 * OnClosed sets isClosed and removes the quote handler and message subscriptions before the base
 * close runs. The second partial block exposes commands that forward button and grid actions to
 * handler methods.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Newtonsoft.Json;
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class NewETFTrendViewModel : NewETFTrendSingleEntrustModel
    {
        /// <summary>
        /// These ETF quantity and progress values are plain bindable stores: the setter hands only
        /// the value to SetValue, with no follow-up method, unlike the price-type properties below.
        /// </summary>
        public int ETFRedeemAmount { get { return GetValue(() => ETFRedeemAmount); } set { SetValue(() => ETFRedeemAmount, value); } }

        public int ETFEntrustAmount { get { return GetValue(() => ETFEntrustAmount); } set { SetValue(() => ETFEntrustAmount, value); } }

        public int ETFWaitAmount { get { return GetValue(() => ETFWaitAmount); } set { SetValue(() => ETFWaitAmount, value); } }

        public int ETFDealAmount { get { return GetValue(() => ETFDealAmount); } set { SetValue(() => ETFDealAmount, value); } }

        public double ETFSchedule { get { return GetValue(() => ETFSchedule); } set { SetValue(() => ETFSchedule, value); } }

        public bool IsETFComplete { get { return GetValue(() => IsETFComplete); } set { SetValue(() => IsETFComplete, value); } }

        public double ETFBuyPrice { get { return GetValue(() => ETFBuyPrice); } set { SetValue(() => ETFBuyPrice, value); } }

        public double ETFSellPrice { get { return GetValue(() => ETFSellPrice); } set { SetValue(() => ETFSellPrice, value); } }

        public string SellComponentPriceType
        {
            get { return GetValue(() => SellComponentPriceType); }
            // GetComponentCodeSnapshot is passed to SetValue with the value, so any write to the
            // sell price type goes through that method, whether it comes from the UI or from code.
            set { SetValue(() => SellComponentPriceType, value, GetComponentCodeSnapshot); }
        }

        public string BuyETFPriceType
        {
            get { return GetValue(() => BuyETFPriceType); }
            // Uses the same pattern as the sell price type, pairing writes of the ETF buy price
            // type with GetAndFillETFCodeLevelTimes.
            set { SetValue(() => BuyETFPriceType, value, GetAndFillETFCodeLevelTimes); }
        }

        public string SellPriceOffsetType { get { return GetValue(() => SellPriceOffsetType); } set { SetValue(() => SellPriceOffsetType, value); } } 

        public double SellPriceOffsetValue { get { return GetValue(() => SellPriceOffsetValue); } set { SetValue(() => SellPriceOffsetValue, value); } } 

        public bool ExceptSellUpCode { get { return GetValue(() => ExceptSellUpCode); } set { SetValue(() => ExceptSellUpCode, value); } }

        public bool ExceptSellDownCode { get { return GetValue(() => ExceptSellDownCode); } set { SetValue(() => ExceptSellDownCode, value); } }

        /// <summary>
        /// 预计卖出成分股资金
        /// </summary>
        public double SellComponentEstimateBalance { get { return GetValue(() => SellComponentEstimateBalance); } 
            set { SetValue(() => SellComponentEstimateBalance, value); } }

        public string AutoRedeemButtonContent { get { return GetValue(() => AutoRedeemButtonContent); } 
            set { SetValue(() => AutoRedeemButtonContent, value); } }  

        public string BuyETFAndRedeemButtonContent { get { return GetValue(() => BuyETFAndRedeemButtonContent); } 
            set { SetValue(() => BuyETFAndRedeemButtonContent, value); } }  

        /// <summary>
        /// Replacing the whole collection raises a change through SetValue, while adding and
        /// removing items is reported by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<EntrustQryResponse> EntrustNoInfos { get { return GetValue(() => EntrustNoInfos); } 
            set { SetValue(() => EntrustNoInfos, value); } } 

        public EntrustQryResponse EntrustNoInfo { get { return GetValue(() => EntrustNoInfo); } 
            set { SetValue(() => EntrustNoInfo, value); } } 

        public EntrustQryResponse OldEntrustNoInfo { get { return GetValue(() => OldEntrustNoInfo); } 
            set { SetValue(() => OldEntrustNoInfo, value); } } 

        public string SelectedEntrustStatus
        {
            get { return GetValue(() => SelectedEntrustStatus); }
            set { SetValue(() => SelectedEntrustStatus, value); }
        }

        public bool IsEntrustInfosCheckedAll
        {
            get { return GetValue(() => IsEntrustInfosCheckedAll); }
            // The check-all flag hands IsEntrustCheckedAllProcess to SetValue, so the list-wide
            // selection work lives in that method and the setter stays a store.
            set { SetValue(() => IsEntrustInfosCheckedAll, value, IsEntrustCheckedAllProcess); }
        }

        public NewETFTrendViewModel()
        {
            // Each lock object is created here, before OnOpened attaches any feed, so code that
            // locks on the ETF option, component or trade type data never meets a null lock.
            _etfOptionDictionary_LOCKER = new object();
            _etfOptionSelectItem_LOCKER = new object();
            _componentDictionary_LOCKER = new object();
            _tradeTypeInfos_LOCKER = new object();
            // BlockingCollection uses a ConcurrentQueue by default, so snapshots and entrust rows
            // keep arrival order and can be added from feed threads while another thread takes
            // them.
            SnapshotCollection = new BlockingCollection<QuoteSnapshot>();
            EntrustStatusCollection = new BlockingCollection<EntrustQryResponse>();
            isWithdrawTurn = true;
            // The quotation panel is fetched from IoC under the key "QuotationPanelViewModel" and
            // cast explicitly, so a registered plugin that does not implement IQuotationPanel
            // makes the constructor throw.
            QuotationPanel = (IQuotationPanel)IoC.Get<IPlugin>("QuotationPanelViewModel");
            // The auto-refresh flag is read once here, and SaveData checks this same field to
            // decide whether the monitor list is written.
            isAutoFreshTrendMonitor = SettingService.Read<bool>("IsAutoFreshTrendMonitor");
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // InitDataGrid is sent to the UI thread, while the subscription and data setup below
            // run on whichever thread calls OnOpened.
            Execute.OnUIThread(InitDataGrid);
            //注册订阅
            SubscribeAll();
            //初始化原始数据
            InitOriginData();
            //初始化杂项数据
            InitMiscellaneousData();
            // Registration with PluginCloseService comes last, after subscriptions and data setup
            // have run.
            PluginCloseService.RegisterCloseService(this);
        }

        /// <summary>
        /// Runs a fixed sequence of setup calls, starting with the safety warning text and ending
        /// with ProcessSettingInfo after the trade defaults are set.
        /// </summary>
        protected override void InitParameter()
        {
            ETFTrendTipInfo = LanguageResource.NewETFTrend_Safety_Warning; 
            SetPageDefaultInfo();
            DisPlayInit();
            SetTipInfo();
            SetDefaultEntrustStatus();
            setETFBaseInfo();
            setSellTipInfo();
            SetTradeTypeInfos();
            SetTradeProcessInfo();
            ProcessMonitorInfo();
            SetDefaultTradePramInfo();
            ProcessSettingInfo();
        }

        public override void OnClosed()
        {
            // isClosed is set before any unsubscription, so code still running on other threads
            // can see the view is closing while teardown proceeds.
            isClosed = true;
            // Snapshot subscriptions for every code in ALL_TradeNoCodes_Dictionary are cancelled
            // first, and then the quote handler is detached so no further snapshots are queued.
            CancelSubscribeSnapshot(ALL_TradeNoCodes_Dictionary);
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            UnSubscribeMessages();
            base.OnClosed();
        }

        /// <summary>
        /// Each JSON file name ends with the fund account, so every account keeps its own settings,
        /// option dictionary and monitor list, and TypeNameHandling.None writes no .NET type names
        /// into the JSON.
        /// </summary>
        protected override void SaveData(bool isTimeSave = false)
        {
            //保存配置
            DataHelper.SaveUserToolJsonData($"NewETFTrendsettinginfo{SecuUser.FundAccount}", ETF_TradeSettingInfo, TypeNameHandling.None);
            DataHelper.SaveUserToolJsonData($"ETFTrend_OptionDictionary_{SecuUser.FundAccount}", ETFOptionDictionary, TypeNameHandling.None);
            // The monitor list is written only when auto-refresh was on when the view model was
            // built.
            if (isAutoFreshTrendMonitor)
            {
                DataHelper.SaveUserToolJsonData($"NewETFTrendMonitorlist{SecuUser.FundAccount}", TradeNoETFProcessInfosDictionary, TypeNameHandling.None);
            }
            // Trade info is saved after the JSON files, with true as the argument.
            SaveTradeInfo(true);
        }

        /// <summary>
        /// Shows the confirmation dialog for the current entrust. A null EntrustPrice falls back to
        /// DefaultEntrustPrice and a null EntrustAmount becomes 0, so an empty amount shows as 0 in
        /// the dialog.
        /// </summary>
        protected override bool ConfirmEntrust()
        {
            var viewModel = new ETFTrendSingleEntrustConfirmViewModel
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                StockName = StockName,
                EntrustBS = EntrustBS,
                EntrustProp = EntrustProp,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                IsRegistration = IsRegistration
            };
            var dialogResult = WindowManager.ShowDialog(viewModel, null, true, false);
            // ShowDialog returns a nullable bool, and only true counts as confirmed, so false and
            // null both return false.
            return dialogResult == true;
        }

        private void SubscribeAll()
        {
            // Entrust update messages go to EntrustQryResponseAdd, UfxCallback error responses go
            // to AutoEntrustManage_AutoWithdrawEvent, and quote publishes go to the snapshot
            // queue.
            SubscribeMessage<SecuEntrustUpdateMessage>(EntrustQryResponseAdd);
            UfxCallback.OnErrorResponse += AutoEntrustManage_AutoWithdrawEvent;
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
        }

        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            // Only enqueues, so the quote adapter's thread is released at once.
            // BlockingCollection.Add throws InvalidOperationException once CompleteAdding has been
            // called.
            SnapshotCollection.Add(snapshot);
        }
    }

    public partial class NewETFTrendViewModel
    {
        /// 交易流程说明界面
        public DelegateCommand ProcessTipDoubleClickCommand
        {
            // Each command getter builds a new DelegateCommand on every read, so no command
            // instance or state is kept between reads.
            get { return new DelegateCommand(OnTradeNoChanged); }
        }

        public DelegateCommand ETFProcessDoubleClickCommand
        {
            // The lambda reads SelectProcessTradeNo when the command runs, not when it is created,
            // so the trade number selected at the time of the double-click is used.
            get { return new DelegateCommand(() => SelectTrendSingleEntrustInfoAsync(SelectProcessTradeNo)); }
        }

        public DelegateCommand<bool> IsSelectedProcessCommand
        {
            // DelegateCommand<bool> passes the bound checkbox value to the handler as its
            // parameter.
            get { return new DelegateCommand<bool>(SetProcessInfoChecked); }
        }

        public DelegateCommand DeleteProcessCommand
        {
            get { return new DelegateCommand(DeleteProcessInfos); }
        }

        /// 手动更新交易委托结果
        public DelegateCommand UpdateTrendTradeDataCommand
        {
            get { return new DelegateCommand(RefreshTradeData); }
        }

        /// 设置配置命令
        public DelegateCommand SettingCommand
        {
            get { return new DelegateCommand(ShowETFTrendSetting); }
        }

        public DelegateCommand ETFOptionSelectCommand
        {
            get { return new DelegateCommand(ManageETFCodes); }
        }

        public DelegateCommand ETFOptionDoubleClickCommand
        {
            get { return new DelegateCommand(OnETFOptionSelectedItemChanged); }
        }

        public DelegateCommand TradeNoSelectionChanged
        {
            get { return new DelegateCommand(OnETFTradeSelectedItemChanged); }
        }

        #region //交易流程开关绑定

        /// 撤单处理（确认撤单）
        public DelegateCommand WithdrawCommand
        {
            get { return new DelegateCommand(WithdrawSelectedEntrusts); }
        }

        /// 重新委托处理（确认撤单成功后进行重新委托）
        public DelegateCommand RebuiltEntrustCommand
        {
            // Calls RecoverSelectedProcess with null as its argument.
            get { return new DelegateCommand(() => RecoverSelectedProcess(null)); }
        }

        public DelegateCommand WithdrawAndRebuiltCommand
        {
            get { return new DelegateCommand(WithdrawAndRebuilt); }
        }

        public DelegateCommand<bool> IsComponentCheckedCommand
        {
            get { return new DelegateCommand<bool>(SetETFCodeChecked); }
        }

        public DelegateCommand<bool> IsReplaceCommand
        {
            get { return new DelegateCommand<bool>(SetETFCodeReplace); }
        }

        public DelegateCommand<bool> IsPositionCommand
        {
            get { return new DelegateCommand<bool>(SetETFCodePosition); }
        }

        public DelegateCommand BuyBasketCommand
        {
            get { return new DelegateCommand(InvestComponentSecurities); }
        }

        public DelegateCommand PurchaseCommand
        {
            get { return new DelegateCommand(InvestUnderlyingSecurities); }
        }

        public DelegateCommand SellETFCommand
        {
            get { return new DelegateCommand(SellETF); }
        }

        /// 成分股买入+申购
        public DelegateCommand BuyBasketAndPurchaseCommand
        {
            get { return new DelegateCommand(BuyBasketAndAutoPurchaseEntrustETF); }
        }

        public DelegateCommand AutoPurchaseCommand
        {
            get { return new DelegateCommand(AutoPurchase); }
        }

        /// 买ETF
        public DelegateCommand BuyETFCommand
        {
            get { return new DelegateCommand(BuyAllETFAndMember); }
        }

        /// 赎回
        public DelegateCommand RedeemCommand
        {
            get { return new DelegateCommand(AutoPurchaseEntrustETF); }
        }

        /// 卖篮子
        public DelegateCommand SellBasketCommand
        {
            get { return new DelegateCommand(SellETFComponents); }
        }

        /// 买ETF+赎回
        public DelegateCommand BuyETFAndRedeemCommand
        {
            // Both this command and AutoRedeemCommand call a toggle method, so every press of the
            // same button runs that same method.
            get { return new DelegateCommand(ToggleBuyETFAndRedeemProcess); }
        }

        /// ETF套利开启
        public DelegateCommand AutoRedeemCommand
        {
            get { return new DelegateCommand(ToggleAutoRedeem); }
        }

        #endregion
    }
}
