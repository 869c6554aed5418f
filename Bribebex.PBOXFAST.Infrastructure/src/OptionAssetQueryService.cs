/*
 * Queries option account assets, choosing the back end by the option user's node type. The UST
 * type uses the dedicated UST asset query. The O32 type runs one asset query per product account
 * held by the global securities user and merges the results. Any other type runs a single default
 * asset query.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class OptionAssetQueryService : QueryService
    {
        public OptionAssetQueryService(IUser user) : base(user)
        {
        }

        /// <summary>
        /// The base type receives the dispatch method as a delegate, so each call of the delegate
        /// reads the user's node type afresh.
        /// </summary>
        protected override Func<Task<Reply>> AsyncQuery
        {
            get
            {
                return QueryService;
            }
        }

        private async Task<Reply> QueryService()
        {
            // Each path depends on this cast; it throws if User is not an OptionUser.
            OptionUser optionUser = (OptionUser)User;
            if (optionUser.NodeType == NodeType.UST)
            {
                return await UstService();
            }

            else if (optionUser.NodeType == NodeType.O32)
            {
                return await O32Service();
            }

            else
            {
                return await PboxService();
            }
        }

        private async Task<Reply> PboxService()
        {
            OptionQryAssetRequest request = new OptionQryAssetRequest(User);
            Bribebex.TradeApi.Reply<OptionQryAssetResponse> reply =
                     await ((OptionUser)User).Api.QueryAsset(request);
            return reply;
        }

        private async Task<Reply> UstService()
        {
            OptionQryAssetRequest request = new OptionQryAssetRequest(User);
            Bribebex.TradeApi.Reply<OptionQryAssetResponse> reply =
                     await ((OptionUser)User).Api.QueryUstAsset(request);
            return reply;
        }

        private async Task<Reply> O32Service()
        {
            // The product accounts come from the global securities user's trade data, while the
            // option user's Api still sends every request.
            SecuUser globalUser = ((Global)IoC.Get<IGlobal>()).SecuUser;
            Reply<OptionQryAssetResponse> allReply = new Reply<OptionQryAssetResponse>();

            OptionUser user = (OptionUser)User;
            foreach (AmAssetQryResponse item in globalUser.TradeData.AmAssetInfos)
            {
                // Each account gets a new request, so the AccountCode and AssetNo values of one
                // account never carry over into the next.
                OptionQryAssetRequest request = new OptionQryAssetRequest(user);
                request.AccountCode = item.AccountCode;
                request.AssetNo = item.AssetNo;
                Bribebex.TradeApi.Reply<OptionQryAssetResponse> reply =
                     await ((OptionUser)User).Api.QueryAsset(request);
                // A failed product query stops the loop and its reply is returned, so the caller
                // sees the error. With no product accounts the caller receives an empty result.
                if (!reply.HasError)
                {
                    allReply.Result.AddRange(reply.Result);
                }
                else
                {
                    return reply;
                }
            }

            return allReply;
        }
    }
}
