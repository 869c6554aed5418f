
/*
 * Carries the parameters for fetching intention-code information. The caller builds it with an
 * IUser, then sets the code and paging fields through properties.
 */
namespace Bribebex.TradeApi
{
    public class IntentionCodeInfoGetRequest : Request
    {
        /// <summary>
        /// 头寸段请求串
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求数
        /// </summary>
        public int RequestNum { get; set; }

        public IntentionCodeInfoGetRequest(IUser user) : base(user)
		{
		}


        public string IntentionCode { get; set; }
    }
}
