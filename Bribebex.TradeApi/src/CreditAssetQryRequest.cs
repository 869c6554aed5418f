
/*
 * A user-bound request whose only added field is the money type string.
 */
namespace Bribebex.TradeApi
{
    public class CreditAssetQryRequest : Request
    {
        public CreditAssetQryRequest(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 币种类型
        /// </summary>
        public string MoneyType { get; set; }

    }
}
