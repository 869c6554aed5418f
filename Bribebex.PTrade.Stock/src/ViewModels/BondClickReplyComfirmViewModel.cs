/*
 * Drives a confirmation dialog that answers an existing bond entrust: the constructor copies the
 * entrust's code, name, price, amount and minimum deal amount, reversing its direction. Opening
 * the dialog loads this side's bond traders and picks a default one. Setting TraderId selects the
 * matching trader, which starts an asynchronous load of the investor entities for that trader's
 * agency and selects the first one. Save checks price, amount, trader and investor in turn and
 * closes the dialog with true only when every check passes; Cancel closes it with false.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// Exported under a string contract with NonShared creation, so each import gets its own
    /// instance and its own entrust state.
    /// </summary>
    [Export("BondClickReplyComfirmViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class BondClickReplyComfirmViewModel : Plugin
    {
        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }

        public string StockName { get { return GetValue(() => StockName); } set { SetValue(() => StockName, value); } }

        public char EntrustBS { get { return GetValue(() => EntrustBS); } set { SetValue(() => EntrustBS, value); } }

        public double? EntrustPrice { get { return GetValue(() => EntrustPrice); } set { SetValue(() => EntrustPrice, value); } }

        public int? EntrustAmount { get { return GetValue(() => EntrustAmount); } set { SetValue(() => EntrustAmount, value); } }

        public ObservableCollection<ExtuserBondTraderQryResponse> BondTraderInfos { get { return GetValue(() => BondTraderInfos); } set { SetValue(() => BondTraderInfos, value); } }

        public ExtuserBondTraderQryResponse BondTraderInfo { get { return GetValue(() => BondTraderInfo); } set { SetValue(() => BondTraderInfo, value); } }

        /// <summary>
        /// Every set of TraderId runs SelectTraderById through the change callback, so the trader
        /// and investor selection follow this value.
        /// </summary>
        public string TraderId { get { return GetValue(() => TraderId); } set { SetValue(() => TraderId, value, () => OnTraderIdChanged()); } }

        public string AgencyNo { get { return GetValue(() => AgencyNo); } set { SetValue(() => AgencyNo, value); } }
        public ObservableCollection<ExtuserBondInvestorInfoQryResponse> BondInvestorInfos { get { return GetValue(() => BondInvestorInfos); } set { SetValue(() => BondInvestorInfos, value); } }

        /// <summary>
        /// The callback copies the selected investor's type into BondInvestorType whenever the
        /// selection changes.
        /// </summary>
        public ExtuserBondInvestorInfoQryResponse BondInvestorInfo { get { return GetValue(() => BondInvestorInfo); } set { SetValue(() => BondInvestorInfo, value, () => UpdateBondInvestorType()); } }

        public string BondInvestorType { get { return GetValue(() => BondInvestorType); } set { SetValue(() => BondInvestorType, value); } }

        public int MinDealAmount { get { return GetValue(() => MinDealAmount); } set { SetValue(() => MinDealAmount, value); } }

        /// <summary>
        /// Kept so that Save can compare the edited amount against the original entrust amount.
        /// </summary>
        private AssetSecuBondTradeEntrustHqQryResponse _entrustInfo;
        public BondClickReplyComfirmViewModel(AssetSecuBondTradeEntrustHqQryResponse entrustInfo)
        {
            _entrustInfo = entrustInfo;
            StockCode = entrustInfo.StockCode;
            StockName = entrustInfo.StockName;
            // The direction is reversed: '1' becomes '2', and any other value, '2' included,
            // becomes '1'.
            EntrustBS = entrustInfo.EntrustBS == '1' ? '2' : '1';
            EntrustPrice = entrustInfo.EntrustPrice;
            EntrustAmount = entrustInfo.EntrustAmount;
            MinDealAmount = entrustInfo.MinDealAmount;
        }

        /// <summary>
        /// The trader list and default trader are filled when the dialog opens, before the user can
        /// choose.
        /// </summary>
        public override void OnOpened()
        {
            LoadBondTraders();
        }

        /// <summary>
        /// Each read of the property builds a new DelegateCommand around Save.
        /// </summary>
        public ICommand SaveCommand { get { return new DelegateCommand(() => { Save(); }); } }

        public ICommand CancelCommand { get { return new DelegateCommand(() => { Cancel(); }); } }

        /// <summary>
        /// Checks run in order and stop at the first failure, which shows a prompt and returns. A
        /// null or zero price or amount fails. With an original amount of 1000, an entered 1200 is
        /// rejected and 1000 passes.
        /// </summary>
        private void Save()
        {
            if (EntrustPrice == null || EntrustPrice == 0)
            {
                MessageBox.Info("委托价格不能为空", "提示");
                FocusedElement = FocusedElement.UpConvertibleCancelRateTB;
                return;
            }
            if (EntrustAmount == null || EntrustAmount == 0)
            {
                MessageBox.Info("委托数量不能为空", "提示");
                FocusedElement = FocusedElement.BackConvertibleCancelRateTB;
                return;
            }
            if (EntrustAmount > _entrustInfo.EntrustAmount)
            {
                MessageBox.Info("修改数量不能大于原委托数量", "提示");
                FocusedElement = FocusedElement.BackConvertibleCancelRateTB;
                return;
            }
            // BondTraderInfo is expected to be non-null here, because the loaders store an empty
            // placeholder rather than null, so "no trader" appears as an empty TraderId.
            if (string.IsNullOrEmpty(BondTraderInfo.TraderId))
            {
                MessageBox.Info("交易员不能为空", "提示");
                return;
            }
            if (BondInvestorInfo == null)
            {
                MessageBox.Info("投资主体不能为空", "提示");
                return;
            }
            TryClose(true);
        }

        private void Cancel()
        {
            TryClose(false);
        }

        private void SelectTraderById()
        {
            // Matches on the loaded list by TraderId. With no match a placeholder is stored and
            // investors are not reloaded.
            BondTraderInfo = BondTraderInfos.FirstOrDefault(t => TraderId == t.TraderId);
            if (BondTraderInfo != null)
            {
                LoadBondInvestorInfos();
            }
            else
            {
                BondTraderInfo = new ExtuserBondTraderQryResponse();
            }
        }

        /// <summary>
        /// Runs as async void from the TraderId setter. Investor state is cleared first, so a
        /// trader missing from BondTraderDictionary leaves every investor field empty.
        /// </summary>
        private async void LoadBondInvestorInfos()
        {
            if (string.IsNullOrEmpty(BondTraderInfo.TraderId))
            {
                return;
            }
            ClearBondInvestorInfo();
            var traderId = BondTraderInfo.TraderId;
            if (SecuUser.TradeData.BondTraderDictionary.ContainsKey(traderId))
            {
                AgencyNo = SecuUser.TradeData.BondTraderDictionary[traderId].AgencyNo;
                var req = new ExtuserBondInvestorInfoQryRequest(SecuUser) { AgencyNo = AgencyNo };
                var reply = await SecuUser.Api.ExtuserBondInvestorInfoQry(req);
                // The reply is applied only if the selected trader is still the one requested.
                // This stops a slower reply for an earlier trader from overwriting a newer choice.
                if (!reply.HasError && BondTraderInfo != null && BondTraderInfo.TraderId == traderId)
                {
                    var list = new List<ExtuserBondInvestorInfoQryResponse>(reply.Result);
                    // An empty result leaves the list empty and no investor selected, so Save then
                    // reports a missing investor.
                    if (list.Count() > 0)
                    {
                        BondInvestorInfos = new ObservableCollection<ExtuserBondInvestorInfoQryResponse>(list);
                        // The first investor is selected automatically. Its setter callback
                        // already sets BondInvestorType, and the next line sets it again.
                        BondInvestorInfo = BondInvestorInfos[0];
                        BondInvestorType = BondInvestorInfo.BondInvestorType;
                    }
                }
            }
        }

        private void LoadBondTraders()
        {
            // The default is the first trader whose DefaultTraderFlag is '1'. This sets
            // BondTraderInfo directly rather than TraderId, so investors are not loaded here.
            var list = CompanyService.Instance.GetCompany(SecuUser).GetThisSideBondTraders();
            if (list.Count() == 0)
            {
                BondTraderInfos = new ObservableCollection<ExtuserBondTraderQryResponse>();
                BondTraderInfo = new ExtuserBondTraderQryResponse();
                return;
            }
            BondTraderInfos = new ObservableCollection<ExtuserBondTraderQryResponse>(list);
            if (BondTraderInfos.Any(b => b.DefaultTraderFlag == '1'))
            {
                BondTraderInfo = BondTraderInfos.First(t => t.DefaultTraderFlag == '1');
            }
            else
            {
                BondTraderInfo = new ExtuserBondTraderQryResponse();
            }
        }

        /// <summary>
        /// Resets all investor-related state before a new load so that values from the previous
        /// trader don't remain.
        /// </summary>
        private void ClearBondInvestorInfo()
        {
            AgencyNo = null;
            BondInvestorInfos = new ObservableCollection<ExtuserBondInvestorInfoQryResponse>();
            BondInvestorInfo = null;
            BondInvestorType = null;
        }

        /// <summary>
        /// Thin wrapper that awaits the trader query on the user's API.
        /// </summary>
        private async Task<Reply<ExtuserBondTraderQryResponse>> QueryAsync(ExtuserBondTraderQryRequest request)
        {
            return await SecuUser.Api.ExtuserBondTraderQry(request);
        }

        /// <summary>
        /// Thin wrapper that awaits the investor query on the user's API.
        /// </summary>
        private async Task<Reply<ExtuserBondInvestorInfoQryResponse>> QueryAsync(ExtuserBondInvestorInfoQryRequest request)
        {
            return await SecuUser.Api.ExtuserBondInvestorInfoQry(request);
        }

        private void OnTraderIdChanged()
        {
            SelectTraderById();
        }

        private void UpdateBondInvestorType()
        {     
            // A null selection, as set by ClearBondInvestorInfo, leaves BondInvestorType as it
            // was.
            if (BondInvestorInfo != null)
            {
                BondInvestorType = BondInvestorInfo.BondInvestorType;
            }
        }
    }
}
