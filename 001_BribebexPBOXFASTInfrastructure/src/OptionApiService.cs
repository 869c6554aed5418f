using System.Threading.Tasks;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public partial class OptionApiService
    {
        private OptionUser User;

        public OptionApiService(OptionUser user)
        {
            this.User = user;
        }

        public Task<Reply<OptionEntrustResponse>> Entrust(OptionEntrustRequest request)
        {
            bool flag = this.User.Api is OptionPTradeApi;
            Task<Reply<OptionEntrustResponse>> result;
            if (flag)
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
            bool flag = this.User.Api is OptionPTradeApi;
            Task<Reply<OptionQryEnAmountResponse>> result;
            if (flag)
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

        public int EntrustAsync(OptionEntrustRequest request, int requestId)
        {
            bool flag = this.User.Api is OptionPTradeApi;
            int result;
            if (flag)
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

        private char GetOptionType(string optionCode)
        {
            OptionQryOptionCodeResponse purCodeReponse = null;
            bool flag = !string.IsNullOrEmpty(optionCode) && this.User.TradeData.AllOptionCodeDic.TryGetValue(optionCode, out purCodeReponse);
            char result;
            if (flag)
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
