/*
 * Callback signatures for entrust, query, scheme, withdraw, risk-warning and error replies. Most
 * receive the function number and request id, so a handler can tell which call produced the reply.
 */
namespace Bribebex.TradeApi {
	public delegate void OnEntrustQryResponse ( EntrustQryResponse response , int functionNo , int requestId );
		/// <summary>
		/// The odd one out, with an untyped reply and an isJoinEntrust flag but no function number
		/// or request id.
		/// </summary>
		public delegate void OnEntrustReply ( object reply , bool isJoinEntrust );
		public delegate void OnEntrustResponse ( EntrustResponse response , int functionNo , int requestId );
		public delegate void OnErrorResponse ( int errorNo , string errorInfo , int functionNo , int requestId );
		public delegate void OnRiskWarnResponse ( string response , int functionNo , int requestId );
		public delegate void OnSchemeEntrustResponse ( SchemeOrderResponse response , int functionNo , int requestId );
		public delegate void OnWithdrawResponse ( WithdrawResponse response , int functionNo , int requestId );
}
