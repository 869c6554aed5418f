/*
 * Queries a securities user's holdings through the trade API and merges the partial replies into
 * one Reply<PositionQryResponse>. The base class calls AsyncQuery. AsyncQuery picks AmQuery for
 * asset-unit backends and CrdQuery for all other backends. Each path also adds Hong Kong Stock
 * Connect holdings for some node types. An error reply from a main position call is returned in
 * place of the merged list.
 */
using System;
using System.Threading.Tasks;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Builds the position query for a securities user, choosing a per-asset-account loop for O32
    /// and BELRALOR backends and a single-account path for all others.
    /// </summary>
    public class PositionQueryService : QueryService
    {
        public PositionQueryService(IUser user) : base(user)
        {
        }
        protected override Func<Task<Reply>> AsyncQuery
        {
            get
            {
                return async () =>
                {
                    // This is a direct cast, so any IUser that is not a SecuUser throws
                    // InvalidCastException here.
                    var user = (SecuUser)User;
                    // O32 and BELRALOR keep holdings per asset unit, so they go through the
                    // per-account loop in AmQuery.
                    if (user.NodeType == NodeType.O32 || user.NodeType == NodeType.BELRALOR)
                    {
                        return await AmQuery();
                    }
                    else
                    {
                        return await CrdQuery();
                    }
                };
            }
        }
        private async Task<Reply> CrdQuery()
        {
            var user = (SecuUser)User;
            var request = new PositionQryRequest(User)
            {
                AssetProp = user.AssetProp,
            };
            // Starting empty means an unmatched AssetProp still returns a non-null reply with no
            // positions and no error.
            var reply = new Reply<PositionQryResponse>();
            // '0' takes the regular position call and '7' takes the margin call; any other
            // AssetProp makes no call at all.
            if (user.AssetProp == '0')
            {
                reply = await user.Api.QueryPosition(request);
                if (reply.HasError)
                    return reply;
                // Node types in this list make no separate Hong Kong call; every other node type
                // makes a second call and appends its rows.
                if (!(user.NodeType == NodeType.UST
                    || user.NodeType == NodeType.LDPUST
                    || user.NodeType == NodeType.CALVORIA
                    || user.NodeType == NodeType.CYLENO
                    || user.NodeType == NodeType.HTS
                    || user.NodeType == NodeType.JZ_UFX
                    || user.NodeType == NodeType.KCXP
                    || user.NodeType == NodeType.NORRAVEX
                    || user.NodeType == NodeType.ABOSS
                    || user.NodeType == NodeType.ABOSS5
                    || user.NodeType == NodeType.HTSMINI
                    || user.NodeType == NodeType.XTP
                    || user.NodeType == NodeType.TFATP
                    || user.NodeType == NodeType.ATP
                    || user.NodeType == NodeType.HTFTS
                    || user.NodeType == NodeType.KDMIDJZ
                    || user.NodeType == NodeType.BRIRITOR))
                {
                    // The Hong Kong request is rebuilt with only ExchangeType set, so the
                    // AssetProp used for the first call is not carried over.
                    request = new PositionQryRequest(User)
                    {
                        ExchangeType = ExchangeType.HKEx,
                    };
                    //查询港股通持仓
                    var reply2 = await user.Api.QueryHKPosition(request);
                    // A failed HK query is returned as is; otherwise its result is appended.
                    if (reply2.HasError)
                        return reply2;
                    reply.Result.AddRange(reply2.Result);
                }
            }
            else if (user.AssetProp == '7')
            {
                // Margin holdings come from one call, with no Hong Kong follow-up.
                reply = await user.Api.QueryMarginPosition(request);
            }
            return reply;
        }
        private async Task<Reply> AmQuery()
        {
            var user = (SecuUser)User;
            // With no AmAssetInfos the loop never runs, and an empty, error-free reply is
            // returned.
            var reply = new Reply<PositionQryResponse>();
            foreach (var info in user.TradeData.AmAssetInfos)
            {
                // Each asset unit is queried separately by account code and asset number; for
                // example, two units make two position calls, whose rows are appended in list
                // order.
                var request = new PositionQryRequest(User)
                {
                    AssetProp = user.AssetProp,
                    AccountCode = info.AccountCode,
                    AssetNo = info.AssetNo,
                };
                var reply2 = await user.Api.QueryPosition(request);
                // A failed unit ends the loop and its error reply is returned.
                if (reply2.HasError)
                    return reply2;
                reply.Result.AddRange(reply2.Result);
                // Only O32 also queries Hong Kong holdings per unit; BELRALOR does not.
                if (user.NodeType == NodeType.O32)
                {
                    request = new PositionQryRequest(User)
                    {
                        ExchangeType = ExchangeType.HKEx,
                        AssetProp = user.AssetProp,
                        AccountCode = info.AccountCode,
                        AssetNo = info.AssetNo,
                    };
                    //查询港股通持仓
                    var reply3 = await user.Api.QueryHKPosition(request);
                    // Unlike the main call, a failed Hong Kong query here is skipped, and the loop
                    // goes on to the next unit.
                    if (!reply3.HasError)
                        reply.Result.AddRange(reply3.Result);
                }
            }
            return reply;
        }
    }
}
