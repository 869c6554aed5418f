/*
 * Fetches margin deal records for the current credit user, choosing a query path by node type. Two
 * paths walk a list of asset units and send one margin deal request per unit, appending only the
 * results of requests without an error into one reply. The third path sends a single request and
 * hands back whatever the API returns.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class CredDealQueryService : QueryService
    {
        /// <summary>
        /// Every query casts User to CreUser, so passing another IUser type fails only when the
        /// query runs.
        /// </summary>
        public CredDealQueryService(IUser user) : base(user) { }

        protected override Func<Task<Reply>> AsyncQuery
        {
            get
            {
                // Each read of the property builds a new delegate, and no request is sent until
                // that delegate is invoked.
                return async () =>
                {
                    CreUser user = (CreUser)User;
                    // BELRALOR queries per margin asset unit, O32 per linked cash asset unit; any
                    // other node type sends one request without account or asset number.
                    if (user.NodeType == NodeType.BELRALOR)
                        return await QueryByAccount();

                    if (user.NodeType == NodeType.O32)
                        return await QueryBySecu();

                    return await QueryNoCrd();
                };
            }
        }

        async Task<Reply> QueryByAccount()
        {
            Reply<MarginDealQryResponse> reply = new Reply<MarginDealQryResponse>();
            var user = (CreUser)User;
            using (IEnumerator<AmAssetQryResponse> etr = user.TradeData.AmAssetInfos.GetEnumerator())
            {
                while (etr.MoveNext())
                {
                    var model = etr.Current;
                    var request = new MarginDealQryRequest(user) { AccountCode = model.AccountCode, AssetNo = model.AssetNo };
                    // Requests are awaited one by one in enumeration order. A failed request is
                    // skipped, and the merged reply carries no error, so zero asset units or all
                    // failures both yield an empty result.
                    var result = await user.Api.QueryMarginDeal(request);
                    if (!result.HasError)
                        reply.Result.AddRange(result.Result);
                }
            }
            return reply;
        }

        async Task<Reply> QueryBySecu()
        {
            Reply<MarginDealQryResponse> reply = new Reply<MarginDealQryResponse>();
            // The asset units come from the global securities user, but each request is still
            // built from and sent through the credit user's API.
            SecuUser secuUser = ((Global)IoC.Get<IGlobal>()).SecuUser;
            var user = (CreUser)User;
            using (IEnumerator<AmAssetQryResponse> etr = secuUser.TradeData.AmAssetInfos.GetEnumerator())
            {
                while (etr.MoveNext())
                {
                    var model = etr.Current;
                    var request = new MarginDealQryRequest(user) { AccountCode = model.AccountCode, AssetNo = model.AssetNo };
                    var result = await user.Api.QueryMarginDeal(request);
                    if (!result.HasError)
                        reply.Result.AddRange(result.Result);
                }
            }
            return reply;
        }

        async Task<Reply> QueryNoCrd()
        {
            Reply<MarginDealQryResponse> reply = new Reply<MarginDealQryResponse>();
            CreUser user = (CreUser)User;
            MarginDealQryRequest request = new MarginDealQryRequest(user);
            // Unlike the per-asset paths, the API reply is returned as is, so its error state
            // reaches the caller.
            return await user.Api.QueryMarginDeal(request);
        }

    }
}
