/*
 * Extends IResponse with settable InitDate and SerialNo integers and an AllotNo string.
 */
namespace Bribebex.TradeApi {
	using TORREBEX.Communication;
	public interface ISecumEntrustResponse : IResponse {
		 int InitDate { set ; get ; }
		 int SerialNo { set ; get ; }
		 string AllotNo { set ; get ; }
	}
}
