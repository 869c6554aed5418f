/*
 * Fetches margin positions for the current credit user by handing QueryPositions to the
 * QueryService base as its asynchronous query. Every path casts the user to CreUser and sends
 * PositionQryRequest objects through that user's Api.QueryMarginPosition. The per-asset paths send
 * one request per asset unit and merge all successful results into one reply.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class CredPositionQueryService : QueryService
    {
        public CredPositionQueryService(IUser user) : base(user) { }

        /// <summary>
        /// Returns the method group, so each use of the delegate starts a new query rather than
        /// reusing an earlier result.
        /// </summary>
        protected override Func<Task<Reply>> AsyncQuery
        {
            get { return QueryPositions; }
        }

        /// <summary>
        /// BELRALOR and O32 nodes query per asset unit; any other node type asks once.
        /// </summary>
        private async Task<Reply> QueryPositions()
        {
            var user = (CreUser)this.User;
            if (user.NodeType == NodeType.BELRALOR)
                return await this.QueryPositionsByBELRALOR();

            if (user.NodeType == NodeType.O32)
                return await this.QueryPositionsByO32();

            return await this.QueryPositionsByDefault();
        }

        private async Task<Reply> QueryPositionsByDefault()
        {
            var user = (CreUser)this.User;
            var requestContent = new PositionQryRequest(this.User)
            {
                AssetProp = user.AssetProp,
            };

            return await user.Api.QueryMarginPosition(requestContent);
        }

        private async Task<Reply> QueryPositionsByBELRALOR()
        {
            var result = new Reply<PositionQryResponse>();
            var user = (CreUser)this.User;
            foreach (var amAsset in user.TradeData.AmAssetInfos)
            {
                var requestContent = new PositionQryRequest(this.User)
                {
                    AssetProp = user.AssetProp,
                    AccountCode = amAsset.AccountCode,
                    AssetNo = amAsset.AssetNo
                };

                var ret = await user.Api.QueryMarginPosition(requestContent);
                // A failing asset unit is dropped without trace, so the merged reply can be
                // partial and still report no error; with no asset units the reply is empty.
                if (!ret.HasError)
                    result.Result.AddRange(ret.Result);
            }

            return result;
        }

        private async Task<Reply> QueryPositionsByO32()
        {
            var result = new Reply<PositionQryResponse>();
            // Asset units come from the securities user held by the global object rather than this
            // credit user, yet requests still go through the credit user's Api.
            var secUser = ((Global)IoC.Get<IGlobal>(null)).SecuUser;
            var user = (CreUser)this.User;
            foreach (var amAsset in secUser.TradeData.AmAssetInfos)
            {
                // Unlike the other two paths, AssetProp is left unset here.
                var requestContent = new PositionQryRequest(this.User)
                {
                    AccountCode = amAsset.AccountCode,
                    AssetNo = amAsset.AssetNo
                };

                var ret = await user.Api.QueryMarginPosition(requestContent);
                if (!ret.HasError)
                    result.Result.AddRange(ret.Result);
            }

            return result;
        }
    }
}
