
/*
 * Carries only the paging pair for an intention exchange-rate lookup. By its comment, the
 * fixed-width part of PositionStr adds up to 5+8+5+10+8+3+1+15+15 = 70 characters before the
 * remark.
 */
namespace Bribebex.TradeApi
{
    public class IntentionExchangeRateGetRequest : Request
    {
        /// <summary>
        /// 头寸段请求串  交易机构（5）+交易员（8）+法人代码（5）+交易编号（10）+意向代码（8）+币种（3）+成交方向（1）+价格（15）+全价（15）+备注
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求数
        /// </summary>
        public int RequestNum { get; set; }

        public IntentionExchangeRateGetRequest(IUser user) : base(user)
		{
		}


    }
}
