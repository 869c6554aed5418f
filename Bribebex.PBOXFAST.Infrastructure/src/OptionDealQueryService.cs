using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Threading.Tasks;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class OptionDealQueryService : QueryService
    {
        #region Constructors (1)

        public OptionDealQueryService(IUser user)
            : base(user)
        { }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Each call runs a fresh query chosen by the current node type.
        /// </summary>
        protected override Func<Task<Reply>> AsyncQuery
        {
            get { return async () => await this.Query(); }
        }

        private async Task<Reply> QueryDeal()
        {
            var user = (OptionUser)User;
            var request = new OptionQryDealRequest(user);
            return await user.Api.QueryDeal(request);
        }

        private async Task<Reply> QueryUstDeal()
        {
            var user = (OptionUser)User;
            var request = new OptionQryDealRequest(user);
            return await user.Api.QueryUstDeal(request);
        }

        /// <summary>
        /// Queries each asset unit of the securities user separately, always with the option user's
        /// request fields plus that unit's account code and asset number. A reply with an error stops
        /// the loop and is returned, so the caller sees the error instead of a partial result.
        /// </summary>
        private async Task<Reply> QueryO32Deal()
        {
            Reply<OptionQryDealResponse> replyAll = new Reply<OptionQryDealResponse>();
            var sUser = ((Global)IoC.Get<IGlobal>()).SecuUser;
            var user = (OptionUser)User;
            // With no asset units, no query is sent and an empty reply is returned.
            foreach (AmAssetQryResponse asset in sUser.TradeData.AmAssetInfos)
            {
                var request = new OptionQryDealRequest(user);
                request.AccountCode = asset.AccountCode;
                request.AssetNo = asset.AssetNo;
                Reply<OptionQryDealResponse> reply = await user.Api.QueryDeal(request);
                if (!reply.HasError)
                    replyAll.Result.AddRange(reply.Result);
                else
                    return reply;
            }
            return replyAll;
        }

        /// <summary>
        /// UST and O32 nodes each have their own path; every other node type uses the plain deal
        /// query.
        /// </summary>
        private async Task<Reply> Query()
        {
            var user = (OptionUser)User;
            if (user.NodeType == NodeType.UST)
                return await this.QueryUstDeal();
            else if(user.NodeType == NodeType.O32)
                return await this.QueryO32Deal();
            else
                return await this.QueryDeal();
        }

        #endregion Methods
    }
}
