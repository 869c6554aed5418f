/*
 * Fetches the credit user's current margin-trading entrusts, choosing a query path by the user's
 * node type. AsyncQuery hands QueryEntrust to the QueryService base. QueryEntrust either sends one
 * request or loops over asset accounts, sending one request each and merging the successful
 * results into one reply.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 融资融券-查询-当前委托
    /// </summary>
    public class CredEntrustQueryService : QueryService
    {
        /// <summary>
        /// Each get builds a new delegate; awaiting it yields the reply of whichever path
        /// QueryEntrust picks.
        /// </summary>
        protected override Func<Task<Reply>> AsyncQuery
        {
            get
            {
                return async () => await this.QueryEntrust();
            }
        }

        public CredEntrustQueryService(IUser user)
            : base(user)
        {
        }

        private async Task<Reply> QueryCurEntrust()
        {
            // The cast throws if the injected user is not a CreUser; every path relies on it.
            CreUser user = (CreUser)User;
            MarginEntrustQryRequest request = new MarginEntrustQryRequest(user);
            return await user.Api.QueryMarginEntrust(request);
        }

        private async Task<Reply> QueryBELRALORHisEntrust()
        {
            Reply<MarginEntrustQryResponse> result = new Reply<MarginEntrustQryResponse>();
            CreUser user = (CreUser)User;
            // With no asset accounts the loop is skipped and an empty reply is returned.
            foreach (AmAssetQryResponse asset in user.TradeData.AmAssetInfos)
            {
                MarginEntrustQryRequest request = new MarginEntrustQryRequest(User);
                request.AccountCode = asset.AccountCode;
                Reply<MarginEntrustQryResponse> temp = await user.Api.QueryMarginEntrust(request);
                // Failed replies are dropped without passing on their error, so with three
                // accounts and one failure the merged list holds only two accounts' entrusts.
                if (!temp.HasError)
                {
                    result.Result.AddRange(temp.Result);
                }
            }

            return result;
        }

        private async Task<Reply> QueryOrgCredTodayEntrust()
        {
            Reply<MarginEntrustQryResponse> result = new Reply<MarginEntrustQryResponse>();
            // Accounts come from the global securities user's trade data, but requests still go
            // through the credit user's Api.
            SecuUser user = ((Global)IoC.Get<IGlobal>()).SecuUser;
            CreUser user2 = (CreUser)User;
            foreach (AmAssetQryResponse asset in user.TradeData.AmAssetInfos)
            {
                MarginEntrustQryRequest request = new MarginEntrustQryRequest(user2);
                request.AccountCode = asset.AccountCode;
                // Unlike the BELRALOR path, O32 requests also carry the asset number.
                request.AssetNo = asset.AssetNo;
                Reply<MarginEntrustQryResponse> temp = await user2.Api.QueryMarginEntrust(request);
                if (!temp.HasError)
                {
                    result.Result.AddRange(temp.Result);
                }
            }

            return result;
        }

        private async Task<Reply> QueryEntrust()
        {
            CreUser user = (CreUser)User;
            // BELRALOR and O32 nodes query once per asset account and merge; any other node type makes
            // a single query.
            if (user.NodeType == NodeType.BELRALOR)
            {
                return await this.QueryBELRALORHisEntrust();
            }

            if (user.NodeType == NodeType.O32)
            {
                return await this.QueryOrgCredTodayEntrust();
            }

            // Every other node type makes one request with no account code assigned.
            return await this.QueryCurEntrust();
        }
    }
}
