/*
 * Queries capital for a credit user's margin account. Depending on the user's node type, it either
 * sends one direct request or loops over asset sub-accounts and merges the successful results into
 * one reply. The sub-account loops run sequentially, awaiting each request before starting the
 * next.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class CredCapitalQueryService : QueryService
    {
        public CredCapitalQueryService(IUser user) : base(user) { }

        protected override Func<Task<Reply>> AsyncQuery
        {
            get
            {
                return async () =>
                {
                    CreUser creuser = (CreUser)User;
                    // BELRALOR and O32 nodes query each sub-asset account separately; any other node
                    // type makes one direct query.
                    if (creuser.NodeType == NodeType.BELRALOR)
                    {
                        return await this.QueryHC();
                    }
                    if (creuser.NodeType == NodeType.O32)
                    {
                        return await this.QueryO32();
                    }
                    return await this.AlnoNex();
                };
            }
        }

        /// <summary>
        /// Sends one request built only from the user and returns the API's reply unchanged,
        /// including any error it carries.
        /// </summary>
        private async Task<Reply> AlnoNex()
        {
            var request = new CapitalQryRequest(User);
            var reply = await ((CreUser)User).Api.QueryMarginCapital(request);

            return reply;
        }

        /// <summary>
        /// Sends one request per asset entry in the credit user's own trade data, filling in that
        /// entry's account code and asset number.
        /// </summary>
        private async Task<Reply> QueryHC()
        {
            var finalReply = new Reply<CapitalQryResponse>();
            CreUser user = (CreUser)User;

            foreach (AmAssetQryResponse info in user.TradeData.AmAssetInfos)
            {
                var request = new CapitalQryRequest(User);
                request.AccountCode = info.AccountCode;
                request.AssetNo = info.AssetNo;
                Reply<CapitalQryResponse> reply = await user.Api.QueryMarginCapital(request);
                // A failed sub-query is dropped without keeping its error, so the merged reply has
                // no trace of it. With no asset entries, the loop never runs and the reply has no
                // results.
                if (!reply.HasError)
                {
                    finalReply.Result.AddRange(reply.Result);
                }
            }

            return finalReply;
        }

        private async Task<Reply> QueryO32()
        {
            var finalReply = new Reply<CapitalQryResponse>();
            // The account list comes from the global securities user, not the credit user, yet
            // each request is still built for and sent through the credit user's API.
            Global gl = (Global)IoC.Get<IGlobal>();
            CreUser user = (CreUser)User;
            SecuUser secu = gl.SecuUser;

            foreach (AmAssetQryResponse info in secu.TradeData.AmAssetInfos)
            {
                var request = new CapitalQryRequest(user);
                request.AccountCode = info.AccountCode;
                request.AssetNo = info.AssetNo;
                Reply<CapitalQryResponse> reply = await ((CreUser)User).Api.QueryMarginCapital(request);
                if (!reply.HasError)
                {
                    finalReply.Result.AddRange(reply.Result);
                }
            }

            return finalReply;
        }
    }
}
