/*
 * Base members that ISwapApi inherits: a read-only ApiType, a settable client name, node id and
 * stock account list, and an awaitable Challenge call.
 */
namespace Bribebex.TradeApi {
	using System.Threading.Tasks;
	using TORREBEX.Communication;
	using Newtonsoft.Json;
	using System.Collections.Generic;
	public interface ITradeApi {
		 ApiType ApiType {
		get ;
	}
		 List <StockAccountQryResponse> StockAccountInfos { set ; get ; }
		 string ClientName { set ; get ; }
		 Task <Reply <ChallengeResponse> > Challenge ( ChallengeRequest request );
		 int SysNodeId { set ; get ; }
	}
}
