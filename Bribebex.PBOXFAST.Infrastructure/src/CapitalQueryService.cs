/*
 * Supplies the capital query that the QueryService base runs through its AsyncQuery delegate. The
 * delegate leads to QueryAsync and then QueryCapitalAsync, which uses the user's node type to
 * choose between one account-wide request and a loop over the user's asset units. In the loop, the
 * replies are merged into one. The user passed in is read back as SecuUser throughout.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Bribebex.TradeApi;

    public class CapitalQueryService : QueryService
    {

        public CapitalQueryService(SecuUser user): base(user)
        {
        }

        /// <summary>
        /// 定义查询委托
        /// </summary>
        protected override System.Func<System.Threading.Tasks.Task<Bribebex.TradeApi.Reply>> AsyncQuery
        {
            // Each read creates a new delegate bound to this instance, so every invocation starts
            // a fresh query.
            get
            {
                return new System.Func<System.Threading.Tasks.Task<Bribebex.TradeApi.Reply>>(this.QueryAsync);
            }
        }

        /// <summary>
        /// 异步查询
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task<Bribebex.TradeApi.Reply> QueryCapitalAsync()
        {
            SecuUser secuUser = (SecuUser)this.User;
            // O32 and BELRALOR nodes are queried per asset unit and the replies are merged; every
            // other node takes one account-wide query.
            if(secuUser.NodeType == NodeType.O32 || secuUser.NodeType == NodeType.BELRALOR)
            {
                return await this.QueryAssetUnitCapitalAsync();
            }

            return await this.QueryAccountCapitalAsync();
        }

        private async System.Threading.Tasks.Task<Bribebex.TradeApi.Reply> QueryAccountCapitalAsync()
        {
            // The request is built from the user alone, with no AccountCode or AssetNo assigned
            // here, unlike the per-unit path.
            Bribebex.TradeApi.CapitalQryRequest request = new Bribebex.TradeApi.CapitalQryRequest(this.User);
            return await ((SecuUser)this.User).Api.QueryCapital(request);
        }

        /// <summary>
        /// 按资产单元查询资金
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task<Bribebex.TradeApi.Reply> QueryAssetUnitCapitalAsync()
        {
            Bribebex.TradeApi.Reply<Bribebex.TradeApi.CapitalQryResponse> result = new Bribebex.TradeApi.Reply<Bribebex.TradeApi.CapitalQryResponse>();
            SecuUser secuUser = (SecuUser)this.User;
            // Units are queried one after another, each awaited before the next. With no asset
            // units, the loop is skipped and result comes back with no rows added.
            foreach(Bribebex.TradeApi.AmAssetQryResponse amAssetQryResponse in secuUser.TradeData.AmAssetInfos)
            {
                Bribebex.TradeApi.CapitalQryRequest request = new Bribebex.TradeApi.CapitalQryRequest(this.User)
                {
                    AccountCode = amAssetQryResponse.AccountCode,
                    AssetNo = amAssetQryResponse.AssetNo
                };
                Bribebex.TradeApi.Reply<Bribebex.TradeApi.CapitalQryResponse> reply = await secuUser.Api.QueryCapital(request);
                // A failed unit is dropped without its error being copied into result. With 3
                // units and one failing, the caller gets only the rows of the other 2.
                if(!reply.HasError)
                {
                    result.Result.AddRange(reply.Result);
                }
            }

            return result;
        }

        private async System.Threading.Tasks.Task<Bribebex.TradeApi.Reply> QueryAsync()
        {
            return await this.QueryCapitalAsync();
        }
    }
}
