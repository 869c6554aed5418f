
/*
 * Holds the inputs for an intention-code rate lookup. The IUser goes straight to the base Request,
 * and every other value is set afterwards through properties. By its comment, PositionStr adds up
 * to 183 characters.
 */
namespace Bribebex.TradeApi
{
    public class IntentionCodeRateGetRequest : Request
    {
        /// <summary>
        /// 头寸段请求串  包括以下内容： 个债产品代码（8）+交易市场（2）+证券代码（6）+证券名称（20）+证券全称（40）+债券期限（4）+起息日（8）+到期日（8）+债券当前收益率（2）+初始参考汇率（7）+流动性系数（10）+商品价格（15）+商品全价（15）+费率（20）+费用（15）+是否允许意向成交标志（1）+券款对付标志（1）+交易商披露（1）
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求数
        /// </summary>
        public int RequestNum { get; set; }

        public IntentionCodeRateGetRequest(IUser user) : base(user)
		{
		}


        public string IntentionCode { get; set; }
    }
}
