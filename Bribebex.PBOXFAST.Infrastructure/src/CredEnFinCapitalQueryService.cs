/*
 * Queries the credit user's margin financing capital through its API, returning an error reply at
 * once for node types that don't support credit.
 */
using System;
using System.Threading.Tasks;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class CredEnFinCapitalQueryService : QueryService
    {
        public CredEnFinCapitalQueryService(IUser user) : base(user) { }

        protected override Func<Task<Reply>> AsyncQuery
        {
            get
            {
                return async () =>
                {
                    Reply reply = new Reply();
                    // ABOSS5 and XTP nodes never reach the API; the caller gets a new reply
                    // holding only the localized not-supported message.
                    if (((CreUser)User).NodeType == NodeType.ABOSS5 || ((CreUser)User).NodeType == NodeType.XTP)
                    {
                        reply.SetError(LangProvider.Str("NOT_SUPPORT_CREDIT"));
                        return reply;
                    }

                    // The empty reply created above is replaced by whatever the API returns.
                    var requset = new CapitalQryRequest(User);
                    reply = await ((CreUser)User).Api.QueryMarginEnFinCapital(requset);

                    return reply;
                };
            }
        }
    }
}
