/*
 * Supplies the position query for an option user, choosing the back-end call by the user's node
 * type. The AsyncQuery delegate sends UST nodes to QueryUstPosition, O32 nodes to QueryO32Position
 * and all others to QueryPosition, and hands back the Reply it gets. The O32 path sends one
 * request per asset unit found in the global securities user's trade data and merges their
 * results.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary> 持仓查询 </summary>
    public class OptionPositionQueryService : QueryService
    {
        public OptionPositionQueryService(IUser user)
            : base(user)
        {
        }

        protected override System.Func<Task<Reply>> AsyncQuery
        {
            get
            {
                return async () =>
                {
                    // 组织请求
                    var user = (OptionUser)User;
                    var request = new OptionQryPositionRequest(user);
                    Reply reply;
                    // Any node type other than UST and O32 falls through to the plain position
                    // query.
                    if (user.NodeType == NodeType.UST)
                    {
                        reply = await QueryUstPosition();
                    }
                    else if (user.NodeType == NodeType.O32)
                    {
                        reply = await QueryO32Position();
                    }
                    else
                    {
                        reply = await QueryPosition();
                    }

                    return reply;
                };
            }
        }

        /// <summary>
        /// Sends one request built from the user alone, without the per-unit account code and asset
        /// number that the O32 path adds.
        /// </summary>
        private async Task<Reply> QueryPosition()
        {
            var user = (OptionUser)User;
            var request = new OptionQryPositionRequest(user);
            var reply = await user.Api.QueryPosition(request);
            return reply;
        }

        private async Task<Reply> QueryUstPosition()
        {
            var user = (OptionUser)User;
            var request = new OptionQryPositionRequest(user);
            var reply = await user.Api.QueryUstPosition(request);
            return reply;
        }

        /// <summary>
        /// Each request carries one unit's account code and asset number, and successful results
        /// are appended to one reply, so two units with three and two positions give five.
        /// </summary>
        private async Task<Reply> QueryO32Position()
        {
            var reply = new Reply<OptionQryPositionResponse>();
            var globals = (Global)IoC.Get<IGlobal>();
            var user = (OptionUser)this.User;
            foreach (var asset in globals.SecuUser.TradeData.AmAssetInfos)
            {
                var request = new OptionQryPositionRequest(user);
                request.AccountCode = asset.AccountCode;
                request.AssetNo = asset.AssetNo;
                var tmp = await user.Api.QueryPosition(request);
                // A failed unit stops the loop and its reply, which carries the error, is returned.
                if (!tmp.HasError)
                {
                    reply.Result.AddRange(tmp.Result);
                }
                else
                {
                    return tmp;
                }
            }

            // If AmAssetInfos is empty, no API call is made and this fresh reply is returned.
            return reply;
        }
    }
}
