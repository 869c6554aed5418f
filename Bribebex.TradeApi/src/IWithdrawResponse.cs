/*
 * Extends IResponse with one settable EntrustNo string.
 */
namespace Bribebex.TradeApi {
	using TORREBEX.Communication;
	public interface IWithdrawResponse : IResponse {
		 string EntrustNo { set ; get ; }
	}
}
