/*
 * Forwards option entrust and enquiry requests to whichever trading API the user holds. When that
 * API is an OptionPTradeApi, each request first has its OptionType filled from the user's loaded
 * option-code table through GetOptionType, then goes to that API. Any other API receives the
 * request unchanged through an OptionApi cast, so an API of neither type makes the cast throw.
 */
using System.Threading.Tasks;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public partial class OptionApiService
    {
        /// <summary>
        /// Set by the constructor; supplies both the API instance that each call is routed to and
        /// the option-code table that GetOptionType reads.
        /// </summary>
        private OptionUser User;

        public OptionApiService(OptionUser user)
        {
            this.User = user;
        }

        public Task<Reply<OptionEntrustResponse>> Entrust(OptionEntrustRequest request)
        {
            bool isPTradeApi = this.User.Api is OptionPTradeApi;
            Task<Reply<OptionEntrustResponse>> result;
            if (isPTradeApi)
            {
                request.OptionType = this.GetOptionType(request.OptionCode);
                result = ((OptionPTradeApi)this.User.Api).Entrust(request);
            }
            else
            {
                result = ((OptionApi)this.User.Api).Entrust(request);
            }
            return result;
        }

        public Task<Reply<OptionQryEnAmountResponse>> QueryEnAmount(OptionQryEnAmountRequest request)
        {
            bool isPTradeApi = this.User.Api is OptionPTradeApi;
            Task<Reply<OptionQryEnAmountResponse>> result;
            if (isPTradeApi)
            {
                request.OptionType = this.GetOptionType(request.OptionCode);
                result = ((OptionPTradeApi)this.User.Api).QueryEnAmount(request);
            }
            else
            {
                result = ((OptionApi)this.User.Api).QueryEnAmount(request);
            }
            return result;
        }

        /// <summary>
        /// Unlike Entrust, this returns the API's int result directly instead of a task; the caller
        /// supplies requestId, which is passed through untouched.
        /// </summary>
        public int EntrustAsync(OptionEntrustRequest request, int requestId)
        {
            bool isPTradeApi = this.User.Api is OptionPTradeApi;
            int result;
            if (isPTradeApi)
            {
                request.OptionType = this.GetOptionType(request.OptionCode);
                result = ((OptionPTradeApi)this.User.Api).EntrustAsync(request, requestId);
            }
            else
            {
                result = ((OptionApi)this.User.Api).EntrustAsync(request, requestId);
            }
            return result;
        }

        /// <summary>
        /// A null or empty code skips the dictionary lookup, and a code missing from
        /// AllOptionCodeDic is treated the same way: both yield '\0' rather than throwing.
        /// </summary>
        private char GetOptionType(string optionCode)
        {
            OptionQryOptionCodeResponse purCodeReponse = null;
            bool found = !string.IsNullOrEmpty(optionCode) && this.User.TradeData.AllOptionCodeDic.TryGetValue(optionCode, out purCodeReponse);
            char result;
            if (found)
            {
                result = purCodeReponse.OptionType;
            }
            else
            {
                result = '\0';
            }
            return result;
        }
    }
}
