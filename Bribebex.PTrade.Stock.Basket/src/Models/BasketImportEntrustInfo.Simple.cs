namespace Bribebex.PTrade.Stock.Basket.Models
{
	/// <summary>
	/// What the simple basket's orders read of a line and the model does not hold; a pasted line sets
	/// them through its options, as it sets the model's other members.
	/// </summary>
	public partial class BasketImportEntrustInfo
	{
		/// <summary>
		/// 合约编号（信用融资归还失败时撤回的委托）
		/// </summary>
		public string CompactId { get; set; }

		/// <summary>
		/// 申报编号（股票账户期权委托撤单所送的委托编号）
		/// </summary>
		public string ExchangeNo { get; set; }
	}
}
