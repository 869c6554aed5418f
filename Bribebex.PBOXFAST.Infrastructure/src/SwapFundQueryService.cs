/*
 * Queries swap funds contract by contract and merges the results into one reply. For each contract
 * returned by GetContractInfos, it awaits SwapFundQry with that contract's id and money type. The
 * first reply that has an error is returned in place of the merged one, and any results gathered
 * before it are dropped. With no contracts, the empty merged reply is returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class SwapFundQueryService : QueryService
    {
        public SwapFundQueryService(IUser user) : base(user) { }

        protected override Func<Task<Reply>> AsyncQuery
        {
            get { return async delegate
                {
                    Reply<SwapFundQryResponse> fundReply = new Reply<SwapFundQryResponse>();
                    // The cast requires the user given to the constructor to be a SwapUser. Any
                    // other IUser throws here, when the query runs, not when the service is
                    // constructed.
                    SwapUser swapUser = (SwapUser)this.User;
                    var contracts = swapUser.TradeData.GetContractInfos(swapUser.TradeData.ContractInfo);
                    using (IEnumerator<SwapContractQryResponse> enumerator = contracts.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            SwapContractQryResponse item = enumerator.Current;
                            SwapFundQryRequest request = new SwapFundQryRequest(swapUser)
                            {
                                ContractId = item.ContractId,
                                MoneyType = item.MoneyType
                            };
                            // Awaited inside the loop, so contracts are queried one at a time in
                            // enumeration order, each after the previous reply arrives.
                            Reply<SwapFundQryResponse> contractReply = await swapUser.Api.SwapFundQry(request);
                            if (!contractReply.HasError)
                            {
                                fundReply.Result.AddRange(contractReply.Result);
                            }
                            else
                            {
                                return contractReply;
                            }
                        }
                    }
                    return fundReply;
                }; }
        }
    }
}
