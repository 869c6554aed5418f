/*
 * Backs the day-trade settings page: a set of bindable trade options plus an editable list of T0
 * stocks. The constructor prepares an empty stock list and the fixed credit buy and sell choices.
 * OnOpened then loads the options from SettingService and the stock list from
 * DayTradeT0StocksService, and SaveConfig writes each one back under the key it was read from. The
 * add and delete commands change only the in-memory list, so nothing persists until SaveConfig
 * runs. The trade rate is shown as a percentage but stored as a fraction.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    [Export("DayTradeSettingViewModel", typeof (IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DayTradeSettingViewModel : ConfigPlugin
    {
        #region Properties

        /// <summary>
        /// Read straight from SettingService under a literal key on every get, rather than kept in
        /// the property store, and never written by this class.
        /// </summary>
        public bool ShowCreditConfigs { get { return SettingService.Read<bool>("ShowCreditConfigs"); } }

        /// <summary>
        /// Choices for CreditBuyType; filled once in InitializeProperties and not reloaded by
        /// OnOpened.
        /// </summary>
        public ObservableCollection<CreditBuyType> CreditBuyTypes
        {
            get { return GetValue(() => CreditBuyTypes); }
            set { SetValue(() => CreditBuyTypes, value); }
        }

        public ObservableCollection<CreditSellType> CreditSellTypes
        {
            get { return GetValue(() => CreditSellTypes); }
            set { SetValue(() => CreditSellTypes, value); }
        }

        /// <summary>
        ///     交易费率
        /// </summary>
        public double TradeRate
        {
            // Holds the rate as a percentage. ViewDidLoad multiplies the stored fraction by 100
            // and ViewDidUnLoad divides by 100, so a stored 0.0003 shows as 0.03 and is saved back
            // as 0.0003.
            get { return GetValue(() => TradeRate); }
            set { SetValue(() => TradeRate, value); }
        }

        /// <summary>
        ///     默认股份数
        /// </summary>
        public int DefaultAmount
        {
            // Uses the same key as DayTradeQuotaDistributionSettingViewModel, so a save from
            // either page overwrites the value the other page saved.
            get { return GetValue(() => DefaultAmount); }
            set { SetValue(() => DefaultAmount, value); }
        }

        /// <summary>
        ///     报价以持仓量填充
        /// </summary>
        public bool IsFillWithPosition
        {
            get { return GetValue(() => IsFillWithPosition); }
            set { SetValue(() => IsFillWithPosition, value); }
        }

        /// <summary>
        ///     是否限价自动拆委托
        /// </summary>
        public bool LimitAutoSplit
        {
            get { return GetValue(() => LimitAutoSplit); }
            set { SetValue(() => LimitAutoSplit, value); }
        }

        /// <summary>
        ///     仅查委托和委托明细
        /// </summary>
        public bool OnlyQueryDayTrade
        {
            get { return GetValue(() => OnlyQueryDayTrade); }
            set { SetValue(() => OnlyQueryDayTrade, value); }
        }

        /// <summary>
        ///     T0买入弹窗中,开新仓买入禁用此项
        /// </summary>
        public bool DisableNewBuyStock
        {
            get { return GetValue(() => DisableNewBuyStock); }
            set { SetValue(() => DisableNewBuyStock, value); }
        }

        /// <summary>
        ///     买入是否可以用信用资金
        /// </summary>
        public CreditBuyType CreditBuyType
        {
            get { return GetValue(() => CreditBuyType); }
            set { SetValue(() => CreditBuyType, value); }
        }

        /// <summary>
        ///     卖出是否可以用信用资金
        /// </summary>
        public CreditSellType CreditSellType
        {
            get { return GetValue(() => CreditSellType); }
            set { SetValue(() => CreditSellType, value); }
        }

        /// <summary>
        ///     融资优先
        /// </summary>
        public bool FinanceBuyFirst
        {
            get { return GetValue(() => FinanceBuyFirst); }
            set { SetValue(() => FinanceBuyFirst, value); }
        }

        /// <summary>
        ///     T0设置 添加标的
        /// </summary>
        public ObservableCollection<QuoteSnapshot> T0Stocks
        {
            // ViewDidLoad replaces this collection with a new instance, so anything bound to it
            // has to follow the property rather than keep the first collection.
            get { return GetValue(() => T0Stocks); }
            set { SetValue(() => T0Stocks, value); }
        }

        /// <summary>
        ///  均市价和对手价 持仓一致
        /// </summary>
        public bool DayTradeMarketRelation
        {
            get { return GetValue(() => DayTradeMarketRelation); }
            set { SetValue(() => DayTradeMarketRelation, value); }
        }

        /// <summary>
        ///  日内交易延时撤单
        /// </summary>
        public bool DayTradeDelayWithdraw
        {
            get { return GetValue(() => DayTradeDelayWithdraw); }
            set { SetValue(() => DayTradeDelayWithdraw, value); }
        }

        #endregion

        public DayTradeSettingViewModel()
        {
            // Starts empty so the add and delete commands have a list to work on before OnOpened
            // replaces it with the saved one.
            T0Stocks = new ObservableCollection<QuoteSnapshot>();
            InitializeProperties();
        }
        public ICommand AddT0StockCommand
        {
            // Each get builds a new command. A null selection is ignored. A stock already in the
            // list is matched on both ProdCode and MarketCode rather than on the object, and is
            // rejected with an info message instead of being added twice.
            get { return new DelegateCommand<QuoteSnapshot>(a =>
            {
                if (a != null)
                {
                    var selected = T0Stocks.FirstOrDefault(s => s.ProdCode == a.ProdCode && s.MarketCode == a.MarketCode);
                    if (selected != null)
                    {
                        MessageBox.Info("提示", "该股票已添加,请选择其他股票添加!");
                        return;
                    }
                    T0Stocks.Add(a);
                }
            }); }
        }

        public ICommand DeleteT0StockCommand
        {
            get { return new DelegateCommand<QuoteSnapshot>(a =>
            {
                // Removes the passed item only when the list contains it; an absent item is a
                // no-op. Membership here uses Contains, not the ProdCode/MarketCode match that the
                // add command uses.
                if (T0Stocks.Contains(a))
                {
                    T0Stocks.Remove(a);
                }
            }); }
        }

        #region Override Methods

        public override void OnOpened()
        {
            ViewDidLoad();
        }

        public override void SaveConfig()
        {
            ViewDidUnLoad();
        }

        #endregion Override Methods

        private void InitializeProperties()
        {
            // Both option lists are built once here with two values each and are not reloaded from
            // settings.
            CreditBuyTypes = new ObservableCollection<CreditBuyType>
            {

                CreditBuyType.CollateralBuy,
                CreditBuyType.FinanceBuy
            };
            CreditSellTypes = new ObservableCollection<CreditSellType>
            {
                CreditSellType.CollateralSell, CreditSellType.FinanceSell
            };
        }

        #region Private Methods

        private void ViewDidLoad()
        {
            // The setting is stored as a fraction; multiplying by 100.0 gives the percentage the
            // page edits.
            TradeRate = SettingService.Read<double>(Constant.TRADE_FARE_RATE)*100.0;
            DefaultAmount = SettingService.Read<int>(Constant.DAYTRADE_DEFAULT_AMOUNT);
            IsFillWithPosition = SettingService.Read<bool>(Constant.IS_FILL_WITH_POSITION);
            LimitAutoSplit = SettingService.Read<bool>(Constant.DAYTRADE_LIMIT_AUTO_SPLIT);
            OnlyQueryDayTrade = SettingService.Read<bool>(Constant.DAYTRADE_ONLY_QUERY_DAYTRADE);
            DisableNewBuyStock = SettingService.Read<bool>(Constant.DAYTRADE_DISABLE_NEW_BUY_STOCK);
            CreditBuyType = SettingService.Read<CreditBuyType>(Constant.DAYTRADE_CREDIT_BUY_TYPE);
            CreditSellType = SettingService.Read<CreditSellType>(Constant.DAYTRADE_CREDIT_SELL_TYPE);
            FinanceBuyFirst = SettingService.Read<bool>(Constant.DAYTRADE_FINANCE_BUY_FIRST);
            // Copies the service's stocks into a fresh ObservableCollection, discarding anything
            // added through the command before OnOpened ran.
            T0Stocks = new ObservableCollection<QuoteSnapshot>(DayTradeT0StocksService.GetDayTradeT0Stocks());
            DayTradeMarketRelation = SettingService.Read<bool>(Constant.DAYTRADE_MARKET_RELATION);
            DayTradeDelayWithdraw = SettingService.Read<bool>(Constant.DAYTRADE_DELAY_WITHDRAW);
        }


        private void ViewDidUnLoad()
        {
            // Divides by 100.0 to undo the percentage scaling in ViewDidLoad, so the stored value
            // stays a fraction.
            SettingService.Save(Constant.TRADE_FARE_RATE, TradeRate/100.0);
            SettingService.Save(Constant.DAYTRADE_DEFAULT_AMOUNT, DefaultAmount);
            SettingService.Save(Constant.IS_FILL_WITH_POSITION, IsFillWithPosition);
            SettingService.Save(Constant.DAYTRADE_LIMIT_AUTO_SPLIT, LimitAutoSplit);
            SettingService.Save(Constant.DAYTRADE_ONLY_QUERY_DAYTRADE, OnlyQueryDayTrade);
            SettingService.Save(Constant.DAYTRADE_DISABLE_NEW_BUY_STOCK, DisableNewBuyStock);
            SettingService.Save(Constant.DAYTRADE_CREDIT_BUY_TYPE, CreditBuyType);
            SettingService.Save(Constant.DAYTRADE_CREDIT_SELL_TYPE, CreditSellType);
            SettingService.Save(Constant.DAYTRADE_FINANCE_BUY_FIRST, FinanceBuyFirst);
            // ToList hands the service a snapshot of the current list, including stocks added or
            // removed through the commands since loading.
            DayTradeT0StocksService.SaveDayTradeT0Stocks(T0Stocks.ToList());
            SettingService.Save(Constant.DAYTRADE_MARKET_RELATION, DayTradeMarketRelation);
            SettingService.Save(Constant.DAYTRADE_DELAY_WITHDRAW, DayTradeDelayWithdraw);
        }

        #endregion Private Methods
    }
}
