/*
 * Three swap query services each expose, through AsyncQuery, a delegate that produces a Reply for
 * the user. The contract query sends a single request and hands back the API reply. The deal and
 * order queries first get the contract list from the user's trade data and then send one request
 * per contract, one after another. The node type chooses the endpoint, and the results are merged
 * into one reply. The first reply that has an error replaces everything gathered so far. All three
 * cast User to SwapUser, so they need a user of that type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 查询掉期合约服务
    /// </summary>
    public class SwapContractQueryService : QueryService
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="user">用户</param>
        public SwapContractQueryService(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 异步查询
        /// </summary>
        protected override Func<Task<Reply>> AsyncQuery
        {
            // Each read of this property builds a new delegate, and no request is sent until that
            // delegate is invoked.
            get
            {
                return async delegate()
                {
                    var response = new Reply<SwapContractQryResponse>();

                    // The cast throws InvalidCastException if the user given to the constructor is
                    // not a SwapUser.
                    var user = (SwapUser)User;

                    var req = new SwapContractQryRequest(user);
                    // Like the deal and order services, this returns an error reply as it is;
                    // here the API reply is returned directly.
                    var rsp = await user.Api.QuerySwapContract(req);
                    return rsp;
                };
            }
        }
    }

    /// <summary>
    /// 查询掉期成交服务
    /// </summary>
    public class SwapDealQueryService : QueryService
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="user">用户</param>
        public SwapDealQueryService(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 异步查询
        /// </summary>
        protected override Func<Task<Reply>> AsyncQuery
        {
            get
            {
                return async delegate()
                {
                    var response = new Reply<SwapDealQryResponse>();

                    var user = (SwapUser)User;
                    // Both branches below replace this empty collection; when the list they return
                    // is empty, the loop never runs and an empty reply is returned without any API
                    // call.
                    ObservableCollection<SwapContractQryResponse> contractInfos = new ObservableCollection<SwapContractQryResponse>(); ;
                    if (user.SwapNodeType == SwapNodeType.ZX)
                    {
                        // ZX nodes pass the user's current ContractInfo to GetContractInfos and
                        // other nodes pass null; what each argument selects is decided inside that
                        // method.
                        contractInfos = user.TradeData.GetContractInfos(user.TradeData.ContractInfo);
                    }
                    else
                    {
                        contractInfos = user.TradeData.GetContractInfos(null);
                    }

                    // Contracts are queried one at a time, and each await finishes before the next
                    // request is built, so results keep contract order: contracts A then B with 2
                    // and 3 deals give a reply of 5 deals, with A's first.
                    foreach (var contract in contractInfos)
                    {
                        // The request is built from this.User, the same object as the cast user,
                        // and carries only this contract's id.
                        var req = new SwapDealQryRequest(this.User);
                        req.ContractId = contract.ContractId;
                        if (user.SwapNodeType == SwapNodeType.ZX)
                        {
                            // ZX nodes query deals through the product-trade endpoint. A contract
                            // whose reply has an error ends the query and that error reply is
                            // returned.
                            var rsp = await user.Api.QueryPTradeSwapDeal(req);
                            if (!rsp.HasError)
                            {
                                response.Result.AddRange(rsp.Result);
                            }
                            else
                            {
                                // Returning here drops the deals already merged from earlier
                                // contracts, so the caller gets only the failing reply.
                                return rsp;
                            }
                        }
                        else
                        {
                            // Non-ZX nodes use the plain swap deal endpoint with the same
                            // stop-on-error handling as the ZX branch.
                            var rsp = await user.Api.QuerySwapDeal(req);
                            if (!rsp.HasError)
                            {
                                response.Result.AddRange(rsp.Result);
                            }
                            else
                            {
                                return rsp;
                            }
                        }
                    }

                    // Reached only when no contract's reply had an error.
                    return response;
                };
            }
        }
    }

    /// <summary>
    /// 查询掉期委托服务
    /// </summary>
    public class SwapEntrustQueryService : QueryService
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="user">用户</param>
        public SwapEntrustQueryService(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 异步查询
        /// </summary>
        protected override Func<Task<Reply>> AsyncQuery
        {
            get
            {
                return async delegate()
                {
                    var response = new Reply<SwapEntrustQryResponse>();

                    var user = (SwapUser)User;
                    // Contract selection matches the deal query: ZX nodes pass the user's
                    // ContractInfo and others pass null.
                    ObservableCollection<SwapContractQryResponse> contractInfos = new ObservableCollection<SwapContractQryResponse>(); ;
                    if (user.SwapNodeType == SwapNodeType.ZX)
                    {
                        contractInfos = user.TradeData.GetContractInfos(user.TradeData.ContractInfo);
                    }
                    else
                    {
                        contractInfos = user.TradeData.GetContractInfos(null);
                    }

                    // One request is sent per contract in sequence, so an empty list yields an
                    // empty order reply.
                    foreach (var contract in contractInfos)
                    {
                        var req = new SwapEntrustQryRequest(this.User);
                        req.ContractId = contract.ContractId;
                        if (user.SwapNodeType == SwapNodeType.ZX)
                        {
                            // ZX nodes use the product-trade order endpoint; a reply with an error
                            // ends the query and is returned as is.
                            var rsp = await user.Api.QueryPTradeSwapEntrust(req);
                            if (!rsp.HasError)
                            {
                                response.Result.AddRange(rsp.Result);
                            }
                            else
                            {
                                return rsp;
                            }
                        }
                        else
                        {
                            var rsp = await user.Api.QuerySwapEntrust(req);
                            if (!rsp.HasError)
                            {
                                response.Result.AddRange(rsp.Result);
                            }
                            else
                            {
                                // As in the deal query, orders gathered from earlier contracts are
                                // dropped when a later contract's reply has an error.
                                return rsp;
                            }
                        }
                    }

                    // Holds the orders of every contract, appended in the order the contracts were
                    // listed.
                    return response;
                };
            }
        }
    }
}
