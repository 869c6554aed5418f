/*
 * Shows capital-flow records for every account in the multi-account service, taken from both
 * MultiSecuUsers and MultiCreUsers. Opening builds the account list through the overridden
 * InitAccountInfo and then refreshes. Refresh queries each account one after another, choosing the
 * API call by node type, and replaces CapitalFlowInfos with the merged results.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("MulAccountQueryFundFlowViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulAccountQueryFundFlowViewModel : MulAccountQueryBase, IQueryPositionPlugin
    {
        #region Property

        public ObservableCollection<CapitalFlowQryResponse> CapitalFlowInfos
        {
            get { return GetValue(() => CapitalFlowInfos); }
            set { SetValue(() => CapitalFlowInfos, value); }
        }

        #endregion

        #region Constructor

        public MulAccountQueryFundFlowViewModel()
            : base()
        {
            CapitalFlowInfos = new ObservableCollection<CapitalFlowQryResponse>();
        }

        /// <summary>
        /// base.OnOpened runs this class's InitAccountInfo override, so both user lists are loaded
        /// before the refresh starts.
        /// </summary>
        public async override void OnOpened()
        {
            base.OnOpened();
            await OnRefresh();
        }

        #endregion

        protected async override Task Refresh()
        {
            if (AccountInfos == null)
                return;

            // Count is taken before the awaits below; if an account change adds or removes entries
            // meanwhile, the merged results are dropped and the old collection stays.
            int accountCount = AccountInfos.Count;
            var items = new List<CapitalFlowQryResponse>();
            foreach (var info in AccountInfos)
            {
                // SecuUser is checked first. An entry with neither user is skipped, and a reply
                // with HasError set adds nothing, so one failing account still leaves the other
                // accounts' rows.
                if (info.SecuUser != null)
                {
                    var rep = await QuerySecuUserPosition(info.SecuUser);
                    if (!rep.HasError)
                        items.AddRange(rep.Result);
                }
                else if (info.CreUser != null)
                {
                    var rep = await QueryCreUserPosition(info.CreUser);
                    if (!rep.HasError)
                        items.AddRange(rep.Result);
                }
            }
            if (AccountInfos.Count == accountCount)
                this.CapitalFlowInfos = new ObservableCollection<CapitalFlowQryResponse>(items);
        }

        /// <summary>
        /// Lists MultiSecuUsers entries first, then MultiCreUsers entries. Unlike the base version,
        /// it assigns an empty list and then fills it in place, and it leaves CurrAccountInfo
        /// unchanged.
        /// </summary>
        protected override void InitAccountInfo()
        {
            AccountInfos = new List<MulAccountInfo>();
            foreach (User item in MultiAccountService.Instance.MultiSecuUsers)
            {
                MulAccountInfo mulAccount = new MulAccountInfo()
                {
                    Account = item.FundAccount,
                    SecuUser = item as SecuUser,
                };
                AccountInfos.Add(mulAccount);
            }
            foreach (User item in MultiAccountService.Instance.MultiCreUsers)
            {
                MulAccountInfo mulAccount = new MulAccountInfo()
                {
                    Account = item.FundAccount,
                    CreUser = item as CreUser,
                };
                AccountInfos.Add(mulAccount);
            }
        }

        #region 内部方法

        /// <summary>
        /// Picks QueryCapitalFlowUF20 when the node type is JY and QueryCapitalFlow otherwise,
        /// sending the same request built from the user either way.
        /// </summary>
        private async Task<Reply<CapitalFlowQryResponse>> QuerySecuUserPosition(SecuUser secuUser)
        {
            if (secuUser.NodeType == Bribebex.PBOXFAST.Infrastructure.NodeType.JY)
            {
                CapitalFlowQryRequest request = new CapitalFlowQryRequest(secuUser);
                return await secuUser.Api.QueryCapitalFlowUF20(request);
            }
            else
            {
                CapitalFlowQryRequest request = new CapitalFlowQryRequest(secuUser);
                return await secuUser.Api.QueryCapitalFlow(request);
            }
        }

        /// <summary>
        /// Makes the same choice as QuerySecuUserPosition, for a CreUser.
        /// </summary>
        private async Task<Reply<CapitalFlowQryResponse>> QueryCreUserPosition(CreUser creUser)
        {
            if (creUser.NodeType == Bribebex.PBOXFAST.Infrastructure.NodeType.JY)
            {
                CapitalFlowQryRequest request = new CapitalFlowQryRequest(creUser);
                return await creUser.Api.QueryCapitalFlowUF20(request);
            }
            else
            {
                CapitalFlowQryRequest request = new CapitalFlowQryRequest(creUser);
                return await creUser.Api.QueryCapitalFlow(request);
            }
            
        } 
        #endregion
    }
}
