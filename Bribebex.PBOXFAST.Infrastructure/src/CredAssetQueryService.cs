/*
 * Supplies the margin-trading credit asset query that the QueryService base runs through
 * AsyncQuery. QueryAsync builds one CreditAssetQryRequest with a money type and passes it to a
 * node-specific backend call. On O32 it loops over asset units and collects one response per unit.
 * Calls go through the user's Api read as CreUser, while the asset-unit list comes from the global
 * SecuUser.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    using System;
    using System.Threading.Tasks;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;

    public class CredAssetQueryService : QueryService
    {

        public CredAssetQueryService(IUser user): base(user)
        {
        }

        /// <summary>
        /// 定义查询委托
        /// </summary>
        protected override System.Func<System.Threading.Tasks.Task<Bribebex.TradeApi.Reply>> AsyncQuery
        {
            // A new delegate is returned on every read, so each invocation issues new backend
            // calls.
            get
            {
                return new System.Func<System.Threading.Tasks.Task<Bribebex.TradeApi.Reply>>(this.QueryAsync);
            }
        }

        /// <summary>
        /// 两融现货查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private async System.Threading.Tasks.Task<Bribebex.TradeApi.Reply> QueryAssetUnitCreditAssetAsync(Bribebex.TradeApi.CreditAssetQryRequest request)
        {
            Bribebex.TradeApi.Reply<Bribebex.TradeApi.CreditAssetQryResponse> result = new Bribebex.TradeApi.Reply<Bribebex.TradeApi.CreditAssetQryResponse>();
            // The asset units come from the SecuUser on the global object resolved through IoC,
            // not from this service's own user.
            SecuUser secuUser = ((Global)IoC.Get<Bribebex.TradeApi.IGlobal>(null)).SecuUser;
            foreach(Bribebex.TradeApi.AmAssetQryResponse amAssetQryResponse in secuUser.TradeData.AmAssetInfos)
            {
                // The single request passed in is reused, with its codes overwritten for each unit
                // before that unit's awaited call. After the loop, it holds the last unit's
                // AccountCode and AssetNo.
                request.AccountCode = amAssetQryResponse.AccountCode;
                request.AssetNo = amAssetQryResponse.AssetNo;
                Bribebex.TradeApi.Reply<Bribebex.TradeApi.CreditAssetQryResponse> value = await ((CreUser)this.User).Api.QueryCreditAsset(request);
                // Only value.Response is added, one item per successful unit; failed units leave
                // neither a row nor an error in result.
                if(!value.HasError)
                {
                    result.Result.Add(value.Response);
                }
            }

            return result;
        }

        /// <summary>
        /// 异步查询
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task<Bribebex.TradeApi.Reply> QueryAsync()
        {
            // MoneyType is set once here and carried into every branch below, including each
            // per-unit call.
            Bribebex.TradeApi.CreditAssetQryRequest request = new Bribebex.TradeApi.CreditAssetQryRequest(this.User)
            {
                MoneyType = lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(3482)
            };
            // Node type picks the backend call: CALVORIA and CYLENO use their own APIs, O32 is queried
            // per asset unit, and the rest use the general credit asset query.
            if(((CreUser)this.User).NodeType == NodeType.CALVORIA)
            {
                return await ((CreUser)this.User).Api.QueryCALVORIACreditAsset(request);
            }

            if(((CreUser)this.User).NodeType == NodeType.CYLENO)
            {
                return await ((CreUser)this.User).Api.QueryCYLENOCreditAsset(request);
            }

            if(((CreUser)this.User).NodeType == NodeType.O32)
            {
                return await this.QueryAssetUnitCreditAssetAsync(request);
            }

            return await ((CreUser)this.User).Api.QueryCreditAsset(request);
        }
    }
}
