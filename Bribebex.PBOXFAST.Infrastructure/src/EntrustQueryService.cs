/*
 * Fetches a user's orders from the trading API for the QueryService base, choosing the request
 * pattern by the user's counter node type. The base gets the query through AsyncQuery, which wraps
 * QueryAsync. QueryAsync forwards to QueryEntrustAsync, which picks a per-asset-unit loop for O32
 * and BELRALOR users and a single query for all others. In both paths a second QueryHKEntrust call
 * may add its rows to the same reply's Result list, so the caller gets one merged reply. User is
 * cast to SecuUser throughout, so it must be a SecuUser or the cast throws.
 */
using System;
using System.Threading.Tasks;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// The service used to query entrust from server
    /// 描述：修改之前只支持单笔委托查询方式，现在增加多笔委托查询方式。
    /// </summary>
    public class EntrustQueryService : QueryService
    {
        public EntrustQueryService(IUser user) : base(user)
        {
        }

        /// <summary>
        /// A new delegate to QueryAsync is created each time this property is read.
        /// </summary>
        protected override Func<Task<Reply>> AsyncQuery
        {
            get { return new Func<Task<Reply>>(QueryAsync); }
        }

        private async Task<Reply> QueryEntrustAsync()
        {
            SecuUser user = (SecuUser)User;
            // O32 and BELRALOR counters hold orders per asset unit, so they are queried once for each
            // unit; all others take one query.
            if (user.NodeType == NodeType.O32 || user.NodeType == NodeType.BELRALOR)
            {
                return await QueryMultiAssetEntrustAsync();
            }
            return await QuerySingleEntrustAsync();
        }

        private async Task<Reply> QuerySingleEntrustAsync()
        {
            Reply<EntrustQryResponse> reply = new Reply<EntrustQryResponse>();
            SecuUser user = (SecuUser)User;
            EntrustQryRequest request = new EntrustQryRequest(User);
            reply = await user.Api.QueryEntrust(request);
            // Node types listed here get only the ordinary query. Any other type is sent a second
            // query, and its rows are appended.
            if (user.NodeType == NodeType.UST || user.NodeType == NodeType.CALVORIA || user.NodeType == NodeType.HTS
                || user.NodeType == NodeType.JZ_UFX || user.NodeType == NodeType.NORRAVEX || user.NodeType == NodeType.ABOSS
                || user.NodeType == NodeType.ABOSS5 || user.NodeType == NodeType.HTSMINI || user.NodeType == NodeType.XTP
                || user.NodeType == NodeType.TFATP || user.NodeType == NodeType.ATP || user.NodeType == NodeType.HTFTS
                || user.NodeType == NodeType.KDMIDJZ || user.NodeType == NodeType.BRIRITOR)
            {
                return reply;
            }
            // The second request uses QueryType '1' and a fixed exchange type, and is sent through
            // QueryHKEntrust. Its rows are appended to the first reply's Result, and that first
            // reply is the one returned.
            request = new EntrustQryRequest(User)
            {
                QueryType = '1',
                ExchangeType = lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(21830)
            };
            Reply<EntrustQryResponse> hkReply = await user.Api.QueryHKEntrust(request);
            reply.Result.AddRange(hkReply.Result);
            return reply;
        }

        private async Task<Reply> QueryMultiAssetEntrustAsync()
        {
            Reply<EntrustQryResponse> reply = new Reply<EntrustQryResponse>();
            SecuUser user = (SecuUser)User;
            // If the user has no asset infos, the freshly created reply is returned with no rows.
            // A unit whose query reports an error adds no rows, and the loop goes on to the next
            // unit, so the merged reply can be partial.
            foreach (AmAssetQryResponse asset in user.TradeData.AmAssetInfos)
            {
                EntrustQryRequest request = new EntrustQryRequest(User);
                request.AccountCode = asset.AccountCode;
                request.AssetNo = asset.AssetNo;
                Reply<EntrustQryResponse> entrustReply = await user.Api.QueryEntrust(request);
                if (!entrustReply.HasError)
                {
                    reply.Result.AddRange(entrustReply.Result);
                }
                // Only O32 also fetches connect orders per unit; BELRALOR gets ordinary orders only.
                if (user.NodeType == NodeType.O32)
                {
                    // Carries the same account code and asset number as the ordinary request, plus
                    // QueryType '1' and the fixed exchange type.
                    EntrustQryRequest hkRequest = new EntrustQryRequest(User)
                    {
                        QueryType = '1',
                        ExchangeType = lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(21830)
                    };
                    hkRequest.AccountCode = asset.AccountCode;
                    hkRequest.AssetNo = asset.AssetNo;
                    request = hkRequest;
                    Reply<EntrustQryResponse> hkReply = await user.Api.QueryHKEntrust(request);
                    if (!hkReply.HasError)
                    {
                        reply.Result.AddRange(hkReply.Result);
                    }
                }
            }
            return reply;
        }

        /// <summary>
        /// Target of the AsyncQuery delegate. It only forwards to QueryEntrustAsync.
        /// </summary>
        private async Task<Reply> QueryAsync()
        {
            return await QueryEntrustAsync();
        }
    }
}
