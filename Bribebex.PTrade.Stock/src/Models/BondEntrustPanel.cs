/*
 * Adds bond trading state to the stock entrust panel: settlement type choices, the selected bond
 * trader, and the investors under that trader's agency. On open, it loads the user's bond traders
 * into SecuUser.TradeData once, then fills the trader list from the company service and picks the
 * trader flagged '1' as the default. Setting TraderId selects the matching trader, clears investor
 * state and requeries investors by the trader's agency number, selecting the first one returned.
 * Settlement types come from system config, filtered by a string chosen from InputConfirmResult.
 */
using QUABERIX.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Stock.Models
{
    public class BondEntrustPanel : StockEntrustPanel
    {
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
            set
            {
                SetValue(() => TraderId, value, () => OnBondTraderId());
            }
        }

        public ObservableCollection<ExtuserBondInvestorInfoQryResponse> BondInvestorInfos
        {
            get { return GetValue(() => BondInvestorInfos); }
            set { SetValue(() => BondInvestorInfos, value); }
        }

        public ExtuserBondInvestorInfoQryResponse BondInvestorInfo
        {
            get { return GetValue(() => BondInvestorInfo); }
            set
            {
                SetValue(() => BondInvestorInfo, value, () => OnBondInvestorInfoChanged());
            }
        }

        public string BondInvestorType
        {
            get { return GetValue(() => BondInvestorType); }
            set { SetValue(() => BondInvestorType, value); }
        }

        public string SettleType
        {
            get { return GetValue(() => SettleType); }
            set { SetValue(() => SettleType, value); }
        }

        public ObservableCollection<ConfigItem> SettleTypes
        {
            get { return GetValue(() => SettleTypes); }
            set { SetValue(() => SettleTypes, value); }
        }

        /// <summary>
        /// The trader query is awaited before OnBondTraders, so the dictionary is filled before a
        /// default trader triggers the agency lookup in OnBondTraderInfoChanged.
        /// </summary>
        public override async void OnOpened()
        {
            base.OnOpened();
            await ExtuserBondTraderQry();
            OnBondTraders();
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
        }

        protected override void InitialEntrustProps()
        {
            base.InitialEntrustProps();

            InitSettleTypes();
        }

        protected virtual void InitSettleTypes()
        {
            var filter = GetSettleTypeFilter();
            var configitems = Global.SystemConfig[PConfigNodePath.BourseInfo][PConfigNodePath.SettleType].Items;
            var items = new List<ConfigItem>();
            // The filter is a string, so Contains here is a substring test on each config key, and
            // config order is kept.
            foreach (var item in configitems.Where(i => filter.Contains(i.Key)).Select(c => new ConfigItem { Key = c.Key, Name = c.Name }))
            {
                items.Add(item);
            }
            SettleTypes = items.GoObservableCollection();
            // The default is the first matching config item.
            SettleType = SettleTypes[0].Key;
        }

        protected virtual string GetSettleTypeFilter()
        {
            var filter = PArgus.BondSettleTypes;
            // BondBoundSettleTypes is used only when the confirm result lists trade types that do
            // not include BondTrade; a null result or null trade type list keeps BondSettleTypes.
            if (InputConfirmResult != null && InputConfirmResult.EnTradeType != null && !InputConfirmResult.EnTradeType.Contains(PArgus.BondTrade.ToString()))
                filter = PArgus.BondBoundSettleTypes;
            return filter;
        }

        /// <summary>
        /// Resets everything that depends on the agency, so an empty or failed investor query
        /// leaves nothing from the previous trader.
        /// </summary>
        protected virtual void ClearTraderInfo()
        {
            AgencyNo = null;
            BondInvestorInfos = new ObservableCollection<ExtuserBondInvestorInfoQryResponse>();
            BondInvestorInfo = null;
            BondInvestorType = null;
        }

        protected virtual void OnBondInvestorInfoChanged()
        {
        }

        protected virtual async void OnBondTraderInfoChanged()
        {
            // Returns before clearing for the blank placeholder trader that OnBondTraders and
            // OnBondTraderId assign.
            if (string.IsNullOrEmpty(BondTraderInfo.TraderId))
                return;

            ClearTraderInfo();
            var traderid = BondTraderInfo.TraderId;
            // A trader missing from the shared dictionary has no agency number, so the cleared
            // state is kept.
            if (!SecuUser.TradeData.BondTraderDictionary.ContainsKey(traderid))
                return;
            AgencyNo = SecuUser.TradeData.BondTraderDictionary[traderid].AgencyNo;
            var req = new ExtuserBondInvestorInfoQryRequest(SecuUser)
            {
                AgencyNo = this.AgencyNo,
            };
            var result = await SecuUser.Api.ExtuserBondInvestorInfoQry(req);
            // The id captured before the await is compared again, so a response that arrives after
            // the user has switched traders is dropped.
            if (!result.HasError && BondTraderInfo != null && BondTraderInfo.TraderId == traderid)
            {
                var investors = new List<ExtuserBondInvestorInfoQryResponse>(result.Result);
                // An empty result keeps the empty collection set by ClearTraderInfo.
                if (investors.Count() > 0)
                {
                    BondInvestorInfos = new ObservableCollection<ExtuserBondInvestorInfoQryResponse>(investors);
                    BondInvestorInfo = BondInvestorInfos[0];
                    BondInvestorType = BondInvestorInfo.BondInvestorType;
                }
            }
        }

        protected virtual void OnBondTraderId()
        {
            // Matching is by exact TraderId; with no match, a blank response object becomes the
            // selection, and the investor query is skipped.
            BondTraderInfo = BondTraderInfos.FirstOrDefault(a => TraderId == a.TraderId);
            if (BondTraderInfo != null)
            {
                OnBondTraderInfoChanged();
                return;
            }
            BondTraderInfo = new ExtuserBondTraderQryResponse();
        }

        private async Task ExtuserBondTraderQry()
        {
            // A non-null dictionary marks the query as already run for this user; it is assigned
            // before the await, so later calls skip the query.
            if (SecuUser.TradeData.BondTraderDictionary == null)
            {
                SecuUser.TradeData.BondTraderDictionary = new Dictionary<string, ExtuserBondTraderQryResponse>();
                var req = new ExtuserBondTraderQryRequest(SecuUser);
                var result = await SecuUser.Api.ExtuserBondTraderQry(req);
                if (!result.HasError)
                {
                    foreach (var response in result.Result)
                    {
                        // When the same TraderId appears more than once, the first response is
                        // kept.
                        if (!SecuUser.TradeData.BondTraderDictionary.ContainsKey(response.TraderId))
                            SecuUser.TradeData.BondTraderDictionary.Add(response.TraderId, response);
                    }
                }
            }
        }

        private void OnBondTraders()
        {
            // The displayed list comes from the company service, not from the dictionary, which is
            // used only for agency lookup.
            var infos = CompanyService.Instance.GetCompany(SecuUser).GetThisSideBondTraders();
            if (infos.Count() == 0)
            {
                BondTraderInfos = new ObservableCollection<ExtuserBondTraderQryResponse>();
                BondTraderInfo = new ExtuserBondTraderQryResponse();
                return;
            }
            BondTraderInfos = new ObservableCollection<ExtuserBondTraderQryResponse>(infos);
            // Setting TraderId runs OnBondTraderId, which selects the trader and loads its
            // investors; with no default, a blank placeholder leaves nothing selected.
            if (BondTraderInfos.Any(b => b.DefaultTraderFlag == '1'))
                TraderId = BondTraderInfos.First(t => t.DefaultTraderFlag == '1').TraderId;
            else
                BondTraderInfo = new ExtuserBondTraderQryResponse();
        }
    }
}
