/*
 * Queries option entrusts for the current user, picking the trading API call by the user's node
 * type. The base class reads AsyncQuery to get the query delegate. UST nodes use QueryUstEntrust.
 * O32 nodes run one QueryEntrust per asset account and merge the results. Every other node type
 * makes a single QueryEntrust call. Each path casts User to OptionUser, so a user of any other
 * type throws InvalidCastException.
 */
using System;
using System.Collections.Generic;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Threading.Tasks;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class OptionEntrustQueryService : QueryService
    {
        public OptionEntrustQueryService(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// Returns the method itself without running it, so each call of the delegate starts a new
        /// query.
        /// </summary>
        protected override Func<Task<Reply>> AsyncQuery
        {
            get { return AsyncQueryEntrust; }
        }

        private async Task<Reply> AsyncQueryEntrust()
        {
            return await AsyncQueryEntrustInternal();
        }

        private async Task<Reply> AsyncQueryEntrustInternal()
        {
            var user = (OptionUser)User;
            // Any NodeType other than UST or O32 falls through to the plain QueryEntrust path.
            if (user.NodeType == NodeType.UST)
                return await AsyncQueryUstEntrustInternal();
            else if (user.NodeType == NodeType.O32)
                return await AsyncQueryO32EntrustInternal();
            
            return await AsyncQueryOtherEntrustInternal();
        }

        /// <summary>
        /// å¼å¸å§æå¨ç¹é¾å°±æç¢æ¡
        /// </summary>
        /// <returns></returns>
        private async Task<Reply> AsyncQueryUstEntrustInternal()
        {
            var user = (OptionUser)User;
            var request = new OptionQryEntrustRequest(user);
            return await user.Api.QueryUstEntrust(request);
        }



        /// <summary>
        /// CTPç¹é¾å°±æç¢æ¡
        /// </summary>
        /// <returns></returns>
        private async Task<Reply> AsyncQueryOtherEntrustInternal()
        {
            var user = (OptionUser)User;
            var request = new OptionQryEntrustRequest(user);
            return await user.Api.QueryEntrust (request);
        }
        /// <summary>
        /// é¾é¼ç¹é¾å°±æç¢æ¡
        /// </summary>
        /// <returns></returns>
        private async Task<Reply> AsyncQueryO32EntrustInternal()
        {
            // With no asset infos the loop body never runs and this fresh reply is returned
            // unchanged.
            Reply<OptionQryEntrustResponse> qryReply = new Reply<OptionQryEntrustResponse>();
            var global = (Global)IoC.Get<IGlobal>();
            var user = (OptionUser)User;
            // The accounts come from the global securities user's trade data, not from this option
            // user.
            foreach (var assetInfo in global.SecuUser.TradeData.AmAssetInfos)
            {
                // AccountCode and AssetNo are set per account, so two asset infos give two
                // QueryEntrust calls, each awaited before the next.
                var request = new OptionQryEntrustRequest(user)
                {
                    AccountCode = assetInfo.AccountCode,
                    AssetNo = assetInfo.AssetNo
                };
                var reply = await user.Api.QueryEntrust(request);
                // An account whose query fails stops the loop and its failed reply is returned,
                // so the caller sees the error instead of a partial result.
                if (!reply.HasError)
                {
                    // Results pile up in the order of the asset infos.
                    qryReply.Result.AddRange(reply.Result);
                }
                else
                {
                    return reply;
                }
            }
            return qryReply;
        }
    }
}
