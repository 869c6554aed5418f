/*
 * Dialog for confirming a reply to a bond inquiry. The constructor copies the inquiry record into
 * bindable fields and flips the side. OnOpened loads this side's traders and preselects the
 * default one. Picking a trader through TraderId resolves the trader object and asynchronously
 * loads that trader's investors, replacing any earlier investor selection. Picking an investor
 * updates the investor type. Confirm checks the price, the amount, the amount cap, the trader and
 * the investor in that order, and closes with true only if every check passes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;

using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 债券询价回复确认界面
    /// </summary>
    [Export("BondClickReplyComfirmViewModel",typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BondInquiryReplyComfirmViewModel : Plugin
    {
        /// <summary>
        /// The original inquiry record, kept so Confirm can cap the reply amount at the amount
        /// first entrusted.
        /// </summary>
        private BondTradeBtTransInfoQryResponse m_BtTransInfo;
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get
            {
                return GetValue<string>(() => StockCode);
            }
            set
            {
                SetValue(() => StockCode, value);
            }
        }

        /// <summary>
        /// 成交方向
        /// </summary>
        public char EntrustBS
        {
            get
            {
                return GetValue<char>(() => EntrustBS);
            }
            set
            {
                SetValue(() => EntrustBS, value);
            }
        }

        /// <summary>
        /// 成交价
        /// </summary>
        public double? EntrustPrice
        {
            get
            {
                return GetValue<double?>(() => EntrustPrice);
            }
            set
            {
                SetValue(() => EntrustPrice, value);
            }
        }

       
        /// <summary>
        /// 成交数量
        /// </summary>
        public int? EntrustAmount
        {
            get
            {
                return GetValue<int?>(() => EntrustAmount);
            }
            set
            {
                SetValue(() => EntrustAmount, value);
            }
        }
       
        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get
            {
                return GetValue<string>(() => StockName);
            }
            set
            {
                SetValue(() => StockName, value);
            }
        }
       
        /// <summary>
        /// 交易对手
        /// </summary>
        public string AgencyNo
        {
            get
            {
                return GetValue<string>(() => AgencyNo);
            }
            set
            {
                SetValue(() => AgencyNo, value);
            }
        }
        /// <summary>
        /// 债券交易员
        /// </summary>
        public ObservableCollection<ExtuserBondTraderQryResponse> BondTraderInfos
        { 
            get
            {
                return GetValue<ObservableCollection<ExtuserBondTraderQryResponse>>(() => BondTraderInfos);
            }
            set
            {
                SetValue(() => BondTraderInfos, value);
            }
        }
       /// <summary>
        /// 当前债券交易员
       /// </summary>
        public ExtuserBondTraderQryResponse BondTraderInfo 
        { 
            get
            {
                return GetValue<ExtuserBondTraderQryResponse>(() => BondTraderInfo);
            }
            set
            {
                SetValue(() => BondTraderInfo, value);
            }
        }
        /// <summary>
        /// 交易员编号
        /// </summary>
        public string TraderId 
        {
            get
            {
                return GetValue<string>(() => TraderId);
            }
            set
            {
                // Setting the id resolves BondTraderInfo and starts the investor query through
                // OnTraderChanged.
                SetValue(() => TraderId, value, () => OnTraderChanged());
            }
        }
        /// <summary>
        /// 投资者列表(交易员关联的投资者)
        /// </summary>
        public ObservableCollection<ExtuserBondInvestorInfoQryResponse> BondInvestorInfos
        { 
            get
            {
                return GetValue<ObservableCollection<ExtuserBondInvestorInfoQryResponse>>(() => BondInvestorInfos);
            }
            set
            {
                SetValue(() => BondInvestorInfos, value);
            }
        }
        /// <summary>
        /// 当前投资者
        /// </summary>
        public ExtuserBondInvestorInfoQryResponse BondInvestorInfo 
        { 
            get
            {
                return GetValue<ExtuserBondInvestorInfoQryResponse>(() => BondInvestorInfo);
            }
            set
            {
                // The callback keeps BondInvestorType in step with the chosen investor, including
                // when code sets it, as ClearCache and QueryBondInvestorInfo do.
                SetValue(() => BondInvestorInfo, value, () => OnInvestorChanged());
            }
        }

        /// <summary>
        /// 投资者属性
        /// </summary>
        public string BondInvestorType
        {
            get
            {
                return GetValue<string>(() => BondInvestorType);
            }
            set
            {
                SetValue(() => BondInvestorType, value);
            }
        }

        public BondInquiryReplyComfirmViewModel(BondTradeBtTransInfoQryResponse entrustInfo)
        {
            m_BtTransInfo = entrustInfo;
            StockCode = entrustInfo.StockCode;
            // A missing name is looked up from the code and exchange type instead.
            StockName = String.IsNullOrEmpty(entrustInfo.StockName) ? MarketExchangeTypeHelper.GetStockName(entrustInfo.StockCode, entrustInfo.ExchangeType) : entrustInfo.StockName;
            // The reply takes the opposite side: a buy inquiry becomes a sell, and any other value
            // becomes a buy.
            EntrustBS = entrustInfo.EntrustBS == Constant.DICT_ENTRUST_BUY ? Constant.DICT_ENTRUST_SELL : Constant.DICT_ENTRUST_BUY;
            EntrustPrice = entrustInfo.EntrustPrice;
            EntrustAmount = entrustInfo.EntrustAmount;
        }

        /// <summary>
        /// Setting BondTraderInfo directly has no change callback, so no investors are queried
        /// here; that happens only when TraderId is set.
        /// </summary>
        public override void OnOpened()
        {
            ICompany company = CompanyService.Instance.GetCompany(SecuUser);
            List<ExtuserBondTraderQryResponse> tradeQryResponse = company.GetThisSideBondTraders();
            if (tradeQryResponse.Count() == 0)
            {
                BondTraderInfos = new ObservableCollection<ExtuserBondTraderQryResponse>();
                // A non-null placeholder is stored because Confirm and OnTraderChanged read
                // BondTraderInfo.TraderId without a null check.
                BondTraderInfo = new ExtuserBondTraderQryResponse();
                return;
            }
            BondTraderInfos = new ObservableCollection<ExtuserBondTraderQryResponse>(tradeQryResponse);
             // The first trader flagged '1' is the default. Without one, a placeholder is used and
             // the user must pick a trader.
             if (BondTraderInfos.Any(b => b.DefaultTraderFlag == '1'))
             {
                 BondTraderInfo = BondTraderInfos.First(t => t.DefaultTraderFlag == '1');
             }
             else
             {
                 BondTraderInfo = new ExtuserBondTraderQryResponse();
             }      
        }

        public ICommand SaveCommand
        {
            get
            {
                // Each read of the property builds a new command around Confirm.
                return new DelegateCommand(Confirm);
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(Cancel);
            }
        }

        /// <summary>
        /// 点确认
        /// </summary>
        private void Confirm()
        {
            // A null or zero price stops the confirmation and moves focus to the price field.
            if (EntrustPrice == null || EntrustPrice == 0)
            {
                MessageBox.Info("申报价格异常!");
                FocusedElement = FocusedElement.EntrustPrice;
                return;
            }
            
            if (EntrustAmount == null || EntrustAmount == 0)
            {
                MessageBox.Info("申报数量异常!");
                FocusedElement = FocusedElement.EntrustAmount;
                return;
            }
            // Example: if the inquiry was for 300 and 500 is entered, the reply is refused. A
            // reply of 300 or less passes.
            if (EntrustAmount > m_BtTransInfo.EntrustAmount)
            {
                MessageBox.Info("申报数量超出可用数量!");
                FocusedElement = FocusedElement.EntrustAmount;
                return;
            }
            // The placeholder trader set in OnOpened or OnTraderChanged is expected to fail this
            // check.
            if(string.IsNullOrEmpty(BondTraderInfo.TraderId))
            {
                MessageBox.Info("请选择交易员!");
                FocusedElement = FocusedElement.TraderId;
                return;
            }
            // This check, unlike the others, does not move focus.
            if(BondInvestorInfo==null)
            {
                MessageBox.Info("请选择投资者!");
                return;
            }
            // A true result is reached only after every check above passes.
            TryClose(true);
        }
        /// <summary>
        /// 点取消
        /// </summary>
        private void Cancel()
        {
            TryClose(false);
        }
        /// <summary>
        /// 债券交易员改变
        /// </summary>
        private void OnTraderChanged()
        {
            // The lookup matches TraderId against the loaded list. No match leaves a placeholder
            // and skips the investor query.
            BondTraderInfo = BondTraderInfos.FirstOrDefault(a => TraderId == a.TraderId);
            if (BondTraderInfo == null)
            {
                BondTraderInfo = new ExtuserBondTraderQryResponse();
            }
            else
           {
               QueryBondInvestorInfo();
            }
        }
        /// <summary>
        /// 查询交易员关联的投资者
        /// </summary>
        private async void QueryBondInvestorInfo()
        {
            // The method is async void, so callers do not wait for it and its result arrives later
            // through the bound properties.
            if (String.IsNullOrEmpty(BondTraderInfo.TraderId))
                return;
            // Clearing happens before the await, so investors from the previous trader are never
            // shown for the new one.
            ClearCache();
            string traderId = BondTraderInfo.TraderId;
            // Without an entry for the trader there is no agency number, and the investor list
            // stays empty.
            if (SecuUser.TradeData.BondTraderDictionary.ContainsKey(traderId))
            {
                AgencyNo = SecuUser.TradeData.BondTraderDictionary[traderId].AgencyNo;
                ExtuserBondInvestorInfoQryRequest request = new ExtuserBondInvestorInfoQryRequest(SecuUser)
                {
                    AgencyNo = this.AgencyNo
                };
                var reply = await SecuUser.Api.ExtuserBondInvestorInfoQry(request);
                // Guards against a stale reply. Example: the query for trader A is pending, the
                // user switches to B, and A's reply arrives; because the current id is B, the
                // reply is dropped.
                if (BondTraderInfo.TraderId != traderId)
                    return;
                // On an error or an empty result, the cleared state from ClearCache remains.
                if (!reply.HasError)
                {
                    List<ExtuserBondInvestorInfoQryResponse> tradeQryResponse = new List<ExtuserBondInvestorInfoQryResponse>(reply.Result);
                    if (tradeQryResponse.Count() > 0)
                    {
                        BondInvestorInfos = new ObservableCollection<ExtuserBondInvestorInfoQryResponse>(tradeQryResponse);
                        // The first investor is selected automatically. Its setter callback
                        // already copies the type, so the next line sets the same value again.
                        BondInvestorInfo = BondInvestorInfos[0];
                        BondInvestorType = BondInvestorInfo.BondInvestorType;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// 在切换交易员时，清空关联的投资者
        /// </summary>
        private void ClearCache()
        {
             // Resets the agency number and the investor list, selection and type together, so no
             // field is left over from the previous trader.
             AgencyNo = null;
            //清空投资者
            BondInvestorInfos = new ObservableCollection<ExtuserBondInvestorInfoQryResponse>();
            BondInvestorInfo = null;
             BondInvestorType = null;
        }
        /// <summary>
        /// 投资者改变
        /// </summary>
        private void OnInvestorChanged()
        {
              // The null check is needed because ClearCache sets BondInvestorInfo to null, which
              // also runs this callback.
              if (BondInvestorInfo != null)
              {
                 BondInvestorType = BondInvestorInfo.BondInvestorType;
              }                                    
        }

    }
}
