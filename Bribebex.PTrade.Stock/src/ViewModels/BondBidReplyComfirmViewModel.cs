/*
 * This is a dialog for replying to a bond bid quote. The constructor copies the quote's code,
 * name, price and amount, and keeps the quote for the amount cap. On opening it loads this side's
 * bond traders and preselects the default one. Changing TraderId resolves that trader and
 * asynchronously loads investors for the trader's agency, selecting the first. Selecting an
 * investor copies its type. Save validates the fields in order and closes with true, and Cancel
 * closes with false, so the caller reads the properties afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    [Export("BondBidReplyComfirmViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BondBidReplyComfirmViewModel : Plugin
    {
        #region Properties

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        public double? EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        public int? EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        public string TraderName
        {
            get { return GetValue(() => TraderName); }
            set { SetValue(() => TraderName, value); }
        }

        public string AgencyNo
        {
            get { return GetValue(() => AgencyNo); }
            set { SetValue(() => AgencyNo, value); }
        }

        public ObservableCollection<ExtuserBondTraderQryResponse> BondTraderInfos
        {
            get { return GetValue(() => BondTraderInfos); }
            set { SetValue(() => BondTraderInfos, value); }
        }

        public ExtuserBondTraderQryResponse BondTraderInfo
        {
            get { return GetValue(() => BondTraderInfo); }
            set { SetValue(() => BondTraderInfo, value); }
        }

        public string TraderId
        {
            get { return GetValue(() => TraderId); }
            // TraderId_PropertyChanged is passed to SetValue as the change callback, so picking a
            // trader id drives the trader lookup and the investor reload.
            set { SetValue(() => TraderId, value, () => TraderId_PropertyChanged()); }
        }

        public ObservableCollection<ExtuserBondInvestorInfoQryResponse> BondInvestorInfos
        {
            get { return GetValue(() => BondInvestorInfos); }
            set { SetValue(() => BondInvestorInfos, value); }
        }

        public ExtuserBondInvestorInfoQryResponse BondInvestorInfo
        {
            get { return GetValue(() => BondInvestorInfo); }
            // The callback keeps BondInvestorType in step with the selected investor.
            set { SetValue(() => BondInvestorInfo, value, () => BondInvestorInfo_PropertyChanged()); }
        }

        public string BondInvestorType
        {
            get { return GetValue(() => BondInvestorType); }
            set { SetValue(() => BondInvestorType, value); }
        }

        public bool AnonymousFlag
        {
            get { return GetValue(() => AnonymousFlag); }
            set { SetValue(() => AnonymousFlag, value); }
        }

        #endregion Properties

        /// <summary>
        /// This holds the original quote, and Save rejects any reply amount above the quote's
        /// EntrustAmount.
        /// </summary>
        private BondBidCbpPriceQryResponse drInfo;
        public BondBidReplyComfirmViewModel(BondBidCbpPriceQryResponse entrustInfo)
        {
            drInfo = entrustInfo;
            StockCode = entrustInfo.StockCode;
            // An empty or null name falls back to a lookup by stock code and exchange type.
            StockName = string.IsNullOrEmpty(entrustInfo.StockName) ? MarketExchangeTypeHelper.GetStockName(entrustInfo.StockCode, entrustInfo.ExchangeType) : entrustInfo.StockName;
            EntrustPrice = entrustInfo.EntrustPrice;
            EntrustAmount = entrustInfo.EntrustAmount;
        }

        public override void OnOpened()
        {
            this.QueryBondTraderInfos();
        }

        /// <summary>
        /// Each read creates a fresh DelegateCommand.
        /// </summary>
        public System.Windows.Input.ICommand SaveCommand { get { return new DelegateCommand(this.Save); } }
        public System.Windows.Input.ICommand CancelCommand { get { return new DelegateCommand(this.Cancel); } }

        /// <summary>
        /// The checks run in order, and the first failure shows a message and returns without
        /// closing. Every check moves focus except the investor check.
        /// </summary>
        private void Save()
        {
            // Zero counts as missing, the same as null.
            if (this.EntrustPrice == null || this.EntrustPrice == 0.0)
            {
                MessageBox.Info("价格不能为空.", "提示");
                this.FocusedElement = FocusedElement.EntrustPrice;
                return;
            }

            if (this.EntrustAmount == null || this.EntrustAmount == 0)
            {
                MessageBox.Info("数量不能为空.", "提示");
                this.FocusedElement = FocusedElement.EntrustAmount;
                return;
            }

            // Example: a quote of 2000 and a reply of 3000 is blocked, while a reply of 2000
            // passes.
            if (this.EntrustAmount > this.drInfo.EntrustAmount)
            {
                MessageBox.Info("回复数量不能大于下单数量.", "提示");
                this.FocusedElement = FocusedElement.EntrustAmount;
                return;
            }

            // After OnOpened, BondTraderInfo is either a real trader or an empty placeholder. The
            // placeholder has no TraderId, so this check is what catches a missing trader.
            if (string.IsNullOrEmpty(this.BondTraderInfo.TraderId))
            {
                MessageBox.Info("请先设置交易员.", "提示");
                this.FocusedElement = FocusedElement.TraderId;
                return;
            }

            if (this.BondInvestorInfo == null)
            {
                MessageBox.Info("请选择机构投资人.", "提示");
                return;
            }

            this.TryClose(true);
        }

        private void Cancel()
        {
            this.TryClose(false);
        }

        private void QueryBondTraderInfos()
        {
            BondTraderInfos = new ObservableCollection<ExtuserBondTraderQryResponse>(CompanyService.Instance.GetCompany(base.SecuUser).GetThisSideBondTraders());

            // The first trader flagged '1' is preselected. Setting BondTraderInfo here does not
            // set TraderId, so investors are not loaded until TraderId changes.
            if (BondTraderInfos.Any(b => b.DefaultTraderFlag == '1'))
                BondTraderInfo = BondTraderInfos.First(t => t.DefaultTraderFlag == '1');
            else
                BondTraderInfo = new ExtuserBondTraderQryResponse();
        }

        private void ClearBondInvestorInfo()
        {
            AgencyNo = null;
            BondInvestorInfos = new ObservableCollection<ExtuserBondInvestorInfoQryResponse>();
            BondInvestorInfo = null;
            BondInvestorType = null;
        }

        /// <summary>
        /// The caller does not wait on this method, so the investor fields fill in only after the
        /// API reply arrives.
        /// </summary>
        private async void QueryBondInvestorInfo()
        {
            // Clearing first means a failed or empty lookup leaves no investors from the previous
            // trader, and Save's investor check then blocks.
            this.ClearBondInvestorInfo();

            if (!string.IsNullOrEmpty(BondTraderInfo.TraderId))
            {
                var traderId = this.BondTraderInfo.TraderId;

                // A trader missing from BondTraderDictionary leaves the investor list empty.
                if (this.SecuUser.TradeData.BondTraderDictionary.ContainsKey(traderId))
                {
                    this.AgencyNo = this.SecuUser.TradeData.BondTraderDictionary[traderId].AgencyNo;
                    var request = new ExtuserBondInvestorInfoQryRequest(SecuUser) { AgencyNo = this.AgencyNo };
                    var result = await this.SecuUser.Api.ExtuserBondInvestorInfoQry(request);

                    if (!result.HasError)
                    {
                        var bondInvestorInfos = new List<ExtuserBondInvestorInfoQryResponse>(result.Result);

                        if (bondInvestorInfos.Count() > 0)
                        {
                            BondInvestorInfos = new ObservableCollection<ExtuserBondInvestorInfoQryResponse>(bondInvestorInfos);
                            // The first investor is auto-selected, and its callback also sets the
                            // type.
                            this.BondInvestorInfo = this.BondInvestorInfos[0];
                            BondInvestorType = BondInvestorInfo.BondInvestorType;
                        }
                    }
                }
            }

        }

        private void TraderId_PropertyChanged()
        {
            // When no trader matches, a placeholder is used and the investor fields keep their
            // previous values.
            this.BondTraderInfo = this.BondTraderInfos.FirstOrDefault(t => this.TraderId == t.TraderId);

            if (BondTraderInfo != null)
                this.QueryBondInvestorInfo();
            else
                BondTraderInfo = new ExtuserBondTraderQryResponse();
        }

        private void BondInvestorInfo_PropertyChanged()
        {
            // A null selection leaves BondInvestorType unchanged. ClearBondInvestorInfo resets it
            // explicitly.
            if (this.BondInvestorInfo != null)
                BondInvestorType = BondInvestorInfo.BondInvestorType;
        }
    }
}
