/*
 * Gathers swap positions across all contracts into one reply, following the same pattern as the
 * fund query. Each request carries only the contract id, not a money type, and is built from
 * this.User. Requests are awaited one at a time. The first reply that has an error replaces the
 * merged reply and drops what was collected before it, and with no contracts an empty reply comes
 * back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class SwapPositionQueryService : QueryService
    {
        public SwapPositionQueryService(IUser user) : base(user) { }

        protected override Func<Task<Reply>> AsyncQuery
        {
            get { return async delegate
                {
                    Reply<SwapPositionQryResponse> positionReply = new Reply<SwapPositionQryResponse>();
                    // This cast requires the constructor's user to be a SwapUser. Any other IUser
                    // throws here when the delegate runs.
                    SwapUser swapUser = (SwapUser)this.User;
                    var contracts = swapUser.TradeData.GetContractInfos(swapUser.TradeData.ContractInfo);
                    using (IEnumerator<SwapContractQryResponse> enumerator = contracts.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            SwapContractQryResponse item = enumerator.Current;
                            SwapPositionQryRequest request = new SwapPositionQryRequest(this.User)
                            {
                                ContractId = item.ContractId
                            };
                            // Awaited inside the loop, so contracts are queried one at a time in
                            // enumeration order, each after the previous reply arrives.
                            Reply<SwapPositionQryResponse> contractReply = await swapUser.Api.QuerySwapPosition(request);
                            if (!contractReply.HasError)
                            {
                                positionReply.Result.AddRange(contractReply.Result);
                            }
                            else
                            {
                                return contractReply;
                            }
                        }
                    }
                    return positionReply;
                }; }
        }
    }
}
