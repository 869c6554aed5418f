
/*
 * Packs the data for confirming intention contracts. ContractNoS joins several contract numbers
 * with ^, so two numbers A and B become "A^B", while ContractNo holds the last one.
 */
namespace Bribebex.TradeApi
{
    public class IntentionContractConfirmRequest : Request
    {
        /// <summary>
        /// 成交编号串 多个由^分隔
        /// </summary>
        public string ContractNoS { get; set; }

        /// <summary>
        /// 最后一笔成交编号
        /// </summary>
        public string ContractNo { get; set; }

        public IntentionContractConfirmRequest(IUser user) : base(user)
		{
		}


        public string BusinessCode { get; set; }
        public int ExchangeType { get; set; }
        public string IntentionStockAccount { get; set; }
        public string IntentionCode { get; set; }
        public string IntentionBalance { get; set; }
    }
}
