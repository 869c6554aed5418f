/*
 * Contract for a swap trading API built on ITradeApi, covering heartbeat, login and logout,
 * queries, and order entry, amendment, splitting and withdrawal. Nearly every call takes a request
 * object and returns a task of Reply wrapping the matching response, so callers await the reply. A
 * subscriber can be fetched by name, and two methods turn raw byte payloads into entrust and deal
 * responses.
 */
namespace Bribebex.TradeApi {
	using System.Threading.Tasks;
	using TORREBEX.Communication;
	using Newtonsoft.Json;
	public interface ISwapApi : ITradeApi {
		 TORREBEX.Communication.MC2Subscriber GetSubscriber ( string name );
		 Task <Reply <SwapHeartBeatResponse> > SwapHeartBeat ( SwapHeartBeatRequest request );
		 Task <Reply <SwapLoginResponse> > SwapLogin ( SwapLoginRequest request );
		 Task <Reply <SwapLogoutResponse> > SwapLogout ( SwapLogoutRequest request );
		 Task <Reply <SwapContractQryResponse> > QuerySwapContract ( SwapContractQryRequest request );
		 Task <Reply <SwapSubContractTypeQryResponse> > QuerySwapSubContractType ( SwapSubContractTypeQryRequest request );
		 Task <Reply <SwapPositionQryResponse> > QuerySwapPosition ( SwapPositionQryRequest request );
		 Task <Reply <SwapEntrustQryResponse> > QuerySwapEntrust ( SwapEntrustQryRequest request );
		 /// <summary>
		 /// The PTrade variants reuse the request and response types of QuerySwapEntrust and
		 /// QuerySwapDeal, so one result handler can serve both forms of each query.
		 /// </summary>
		 Task <Reply <SwapEntrustQryResponse> > QueryPTradeSwapEntrust ( SwapEntrustQryRequest request );
		 Task <Reply <SwapDealQryResponse> > QuerySwapDeal ( SwapDealQryRequest request );
		 Task <Reply <SwapDealQryResponse> > QueryPTradeSwapDeal ( SwapDealQryRequest request );
		 Task <Reply <SwapSecuEntrustResponse> > SwapSecuEntrust ( SwapSecuEntrustRequest request );
		 Task <Reply <SwapUpdateEntrustResponse> > SwapUpdateEntrust ( SwapUpdateEntrustRequest request );
		 Task <Reply <SwapSplitEntrustResponse> > SwapSplitEntrust ( SwapSplitEntrustRequest request );
		 Task <Reply <SwapSecuWithdrawResponse> > SwapSecuWithdraw ( SwapSecuWithdrawRequest request );
		 Task <Reply <SwapFundQryResponse> > SwapFundQry ( SwapFundQryRequest request );
		 Task <Reply <SwapCodeQryResponse> > SwapCodeQry ( SwapCodeQryRequest request );
		 Task <Reply <SwapOptiValueTableQryResponse> > SwapOptiValueTableQry ( SwapOptiValueTableQryRequest request );
		 Task <Reply <SwapDealDetailQryResponse> > SwapDealDetailQry ( SwapDealDetailQryRequest request );
		 Task <Reply <SwapOptiPrePayQryResponse> > SwapOptiPrePayQry ( SwapOptiPrePayQryRequest request );
		 Task <Reply <SwapOptiPrepayFlowQryResponse> > SwapOptiPrepayFlowQry ( SwapOptiPrepayFlowQryRequest request );
		 Task <Reply <SwapOptiStruDetailQryResponse> > SwapOptiStruDetailQry ( SwapOptiStruDetailQryRequest request );
		 Task <Reply <SwapGetSplitFinishResponse> > SwapGetSplitFinishQry ( SwapGetSplitFinishRequest request );
		 /// <summary>
		 /// The only call here that returns a plain int instead of a Reply task. The caller
		 /// supplies the request id.
		 /// </summary>
		 int SwapSecuWithdrawAsync ( SwapSecuWithdrawRequest request , int requestId );
		 Task <Reply <SwapSecuBatchEntrustResponse> > SwapSecuBatchEntrust ( SwapSecuBatchEntrustRequest request );
		 Task <Reply <SwapBatchWithdrawResponse> > SwapBatchWithdraw ( SwapBatchWithdrawRequest request );
		 Task <Reply <SwapUltraContractIdQryResponse> > QuerySwapUltraContractId ( SwapUltraContractIdQryRequest request );
		 Task <Reply <SwapUnSplitQryResponse> > QuerySwapUnSplit ( SwapUnSplitQryRequest request );
		 /// <summary>
		 /// These two decode raw byte buffers into entrust and deal query responses, the same types
		 /// the query methods return.
		 /// </summary>
		 SwapEntrustQryResponse OnEntrustReturn ( byte [] data );
		 SwapDealQryResponse OnDealReturn ( byte [] data );
	}
}
