/*
 * Fetches deal (trade fill) records for the current user and plugs that work into the QueryService
 * base through the AsyncQuery delegate. ExecuteQueryAsync branches on the user's node type. One
 * branch queries each asset entry in the user's trade data; the other makes one general query,
 * plus extra queries that depend on the node type. All rows are gathered into one Reply's Result
 * list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TORREBEX.WPF.Core;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class DealQueryService : QueryService
    {
        #region 构造函数

        public DealQueryService(IUser user)
            : base(user)
        {
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// Each call of the returned delegate starts a new query, because the getter hands back the
        /// method rather than a stored task.
        /// </summary>
        protected override Func<Task<Reply>> AsyncQuery
        {
            get { return ExecuteQueryAsync; }
        }

        private async Task<Reply> ExecuteQueryAsync()
        {
            return await this.QueryDealsAsync();
        }

        private async Task<Reply> QueryDealsAsync()
        {
            // The cast throws InvalidCastException when User is not a SecuUser.
            SecuUser usr = (SecuUser)this.User;

            // O32 and BELRALOR are queried account by account; every other node type takes the single
            // general query.
            if (usr.NodeType == NodeType.O32 || usr.NodeType == NodeType.BELRALOR)
            {
                var task = await this.QueryAmDealsAsync();

                return task;
            }
            else
            {
                var task = await this.QueryNormalDealsAsync();

                return task;
            }
        }

        private async Task<Reply> QueryNormalDealsAsync()
        {
            var reply = new Reply<DealQryResponse>();

            SecuUser usr = (SecuUser)this.User;
            var request = new DealQryRequest(usr);

            var r = await usr.Api.QueryDeal(request);
            // This first reply becomes the return value, so the caller sees its error state as is;
            // the later queries only append rows to its Result.
            reply = r;

            // Node types in this list make only the general query. Every other type also makes a
            // second query with the ExchangeType set below.
            if (!(usr.NodeType == NodeType.UST ||
                usr.NodeType == NodeType.CALVORIA ||
                usr.NodeType == NodeType.HTS ||
                usr.NodeType == NodeType.JZ_UFX || usr.NodeType == NodeType.NORRAVEX ||
                usr.NodeType == NodeType.ABOSS || usr.NodeType == NodeType.ABOSS5 ||
                usr.NodeType == NodeType.HTSMINI ||
                usr.NodeType == NodeType.XTP ||
                usr.NodeType == NodeType.TFATP || usr.NodeType == NodeType.ATP ||
                usr.NodeType == NodeType.HTFTS ||
                usr.NodeType == NodeType.KDMIDJZ ||
                usr.NodeType == NodeType.BRIRITOR))
            {
                // 港股成交查询
                request = new DealQryRequest(usr)
                {
                    ExchangeType = lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(21830)
                };
                var hk = await usr.Api.QueryHKDeal(request);

                // Rows come back in this order: general rows, then rows from the second query,
                // then ETF component rows.
                reply.Result.AddRange(hk.Result);
            }

            //添加ETF成份证券查询
            if (usr.NodeType == NodeType.CYLENO)
            {
                // A fresh request is built so that the ExchangeType set above is not sent with the
                // ETF query. CYLENO is not in the list, so it runs both extra queries.
                request = new DealQryRequest(usr);
                var etfComponentCodeDealReply = await usr.Api.QueryETFComponentCodeDeal(request);

                reply.Result.AddRange(etfComponentCodeDealReply.Result);
            }

            return reply;
        }

        private async Task<Reply> QueryAmDealsAsync()
        {
            // If AmAssetInfos is empty, this empty reply is returned unchanged.
            var reply = new Reply<DealQryResponse>();

            SecuUser usr = (SecuUser)this.User;
            foreach (AmAssetQryResponse r in usr.TradeData.AmAssetInfos)
            {
                DealQryRequest request = new DealQryRequest(usr)
                {
                    AccountCode = r.AccountCode,
                    AssetNo = r.AssetNo
                };
                var replyR = await usr.Api.QueryDeal(request);
                // A failed reply only drops that account's rows; the combined reply carries no
                // error for it.
                if (!replyR.HasError)
                {
                    reply.Result.AddRange(replyR.Result);
                }

                // 港股通（O32）
                if (usr.NodeType == NodeType.O32)
                {
                    request = new DealQryRequest(usr)
                    {
                        ExchangeType = lqLGtbWMX1pQtnETtF.nyfZndRw0De21B2hDP.QBiW2L5BQx(21830),
                        AccountCode = r.AccountCode,
                        AssetNo = r.AssetNo
                    };
                    var replyHK = await usr.Api.QueryHKDeal(request);
                    if (!replyHK.HasError)
                    {
                        reply.Result.AddRange(replyHK.Result);
                    }
                }
            }

            // Rows are grouped by account. Under O32, each account's general rows come before its
            // second-exchange rows.
            return reply;
        }

        #endregion
    }
}
